/*
 * Registers the framework's shared bindings with Zenject: it declares the unload and
 * language-changed signals, then binds single instances of the data store and the localization,
 * level and analytics managers.
 */
using Acme.Analytics;
using Acme.Cloud.DataService;
using Acme.Cloud.DataService.Interfaces;
using Acme.Localization.Controllers;
using Acme.Localization.Signals;
using LoadLevelManager;
using LoadLevelManager.Signals;
using Zenject;

namespace Acme.Installers
{
    // The framework's services for every scene; first installer of the ProjectContext.
    public class AcmeInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<UnloadLevel>();
            Container.DeclareSignal<LocalizationSignal.OnLanguageChanged>();

            // Saved data goes straight to PlayerPrefs with unprefixed keys.
            Container.Bind<IDataService>().To<PlayerPrefsDataService>().AsSingle();
            // BindInterfacesAndSelfTo lets the one LocalizationManager be injected as
            // ILocalization, ILocalizationLanguage or as itself.
            Container.BindInterfacesAndSelfTo<LocalizationManager>().AsSingle();
            Container.Bind<LevelManager>().AsSingle();
            Container.Bind<AnalyticsManager>().AsSingle();
        }
    }
}
