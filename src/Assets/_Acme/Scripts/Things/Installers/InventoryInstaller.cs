/*
 * A Zenject installer that declares the OnPickUp and OnUse signals so they can be injected and
 * fired.
 */
using static Things.Signals;
using UnityEngine;
using Zenject;

namespace Things.Installers {
    public class InventoryInstaller: MonoInstaller {
        public override void InstallBindings() {
            Container.DeclareSignal<OnPickUp>();
            Container.DeclareSignal<OnUse>();
        }
    }
}
