/*
 * Project installer asset that binds the assigned save elements database as one instance and
 * eagerly creates the single SaveProjectManager, which receives that database in its constructor.
 */
using ElleLia.Core.Save.Data;
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Save.Logic
{
    [CreateAssetMenu(menuName = "Installers/Save/Save Project Installer")]
    public class SaveProjectInstallerSO : ScriptableObjectInstaller
    {
        [SerializeField] private SaveElementsDatabaseSO _database;

        public override void InstallBindings()
        {
            Container.Bind<SaveElementsDatabaseSO>().FromInstance(_database).AsSingle();
            Container.Bind<ISaveProjectManager>().To<SaveProjectManager>().AsSingle().NonLazy();
        }
    }
}
