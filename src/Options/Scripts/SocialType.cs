/*
 * Three social link kinds: a common one, Instagram and Telegram.
 */
namespace Survival.Windows
{
    public enum SocialType
    {
        CommonSocial,
        Instagram,
        Telegram
    }
}
