/*
 * Scene installer asset that binds the assigned save config as one instance and eagerly creates
 * the single SaveSceneManager, which takes that config in its constructor.
 */
using ElleLia.VF.Save.Data;
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Save.Logic
{
    [CreateAssetMenu(menuName = "Installers/Save/Save Scene Installer")]
    public class SaveSceneInstallerSO : ScriptableObjectInstaller
    {
        [SerializeField] private SaveConfigSO _config;

        public override void InstallBindings()
        {
            Container.Bind<SaveConfigSO>().FromInstance(_config).AsSingle();
            Container.Bind<ISaveSceneManager>().To<SaveSceneManager>().AsSingle().NonLazy();
        }
    }
}
