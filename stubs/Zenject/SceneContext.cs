// Stand-in for Zenject's scene start: MonoInstaller, SceneContext, IInitializable and ITickable.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    /// <summary>Called once, at the SceneContext's Start, in binding order.</summary>
    public interface IInitializable
    {
        void Initialize();
    }

    /// <summary>Called every frame from the SceneContext's Update, in binding order.</summary>
    public interface ITickable
    {
        void Tick();
    }

    /// <summary>A scene object that adds bindings to the scene's container.</summary>
    public abstract class MonoInstaller : MonoBehaviour
    {
        protected internal DiContainer Container;

        public abstract void InstallBindings();
    }

    /// <summary>First in the scene: runs the installers, injects the scene, then drives the lifecycle interfaces.</summary>
    [DefaultExecutionOrder(-10000)]
    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();
        private List<ITickable> _tickables;
        private List<IDisposable> _disposables;

        /// <summary>The scene's container, made in Awake.</summary>
        public DiContainer Container { get; private set; }

        private void Awake()
        {
            Container = new DiContainer();
            foreach (var installer in Installers)
            {
                installer.Container = Container;
                installer.InstallBindings();
            }
            foreach (var behaviour in DiContainer.InScene<MonoBehaviour>())
            {
                Container.Inject(behaviour);
            }
        }

        private void Start()
        {
            _disposables = Container.ResolveAll<IDisposable>();
            _tickables = Container.ResolveAll<ITickable>();
            foreach (var initializable in Container.ResolveAll<IInitializable>())
            {
                initializable.Initialize();
            }
        }

        private void Update()
        {
            foreach (var tickable in _tickables)
            {
                tickable.Tick();
            }
        }

        private void OnDestroy()
        {
            _disposables?.ForEach(disposable => disposable.Dispose());
        }
    }
}
