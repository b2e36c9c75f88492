/*
 * Signal carrying a construction uid string, handled by BuilderHelper.
 */
namespace Construct.Model
{
    using Zenject;
    
    public class FindConstructionPlace : Signal<string, FindConstructionPlace> {}
}
