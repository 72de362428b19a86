/*
 * Defines the player's construction mode values and the contract of a construction site. A site is
 * an interactable, detectable object built in ordered stages of elements, with events per element,
 * stage, upgrade, functional object and full completion. It also declares setup, visibility,
 * module swapping, hit-to-element lookup and deconstruct availability, plus a small result type
 * for that last query.
 */
using System;
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Detection.Data;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Interaction.Logic;
using UnityEngine;

namespace ElleLia.VF.Construction.Logic
{
    /// <summary>
    /// NONE is the first member, so it is the default value of any uninitialised field of this
    /// type.
    /// </summary>
    public enum PlayerConstructionMode
    {
        NONE,
        CONSTRUCT,
        DECONSTRUCT,
    }
    
    public interface IConstructionSite : IInteractableObjectManager, IDetectable
    {
        event Action<int> OnStageCompleted;
        event Action<int, int> OnElementConstructed;
        event Action<UpgradeConfigSO> OnUpgradeConstructed;
        event Action<FunctionalObject> OnFunctionalElementInstantiated;
        event Action OnAllStagesCompleted;
        
        bool IsSetup { get; }
        bool SiteCompleted { get; }

        int DelayedFunctionalObjectsCount { get; }

        int CurrentStageIndex { get; }
        ConstructionStage[] Stages { get; }
        ConstructionSiteReferences References { get; }
        IReadOnlyList<FunctionalObject> FunctionalObjects { get; }

        void BuildAllStages();

        void SetupSite();
        void SetSiteVisibility(bool p_show);

        /// <summary>
        /// The stage and element indices locate the element being swapped, and the instigator is
        /// passed along with them.
        /// </summary>
        bool TryChangeModule(IObjectContainer p_instigator, int p_stageIndex, int p_elementIndex,
            StageElementBlueprintSO p_newModule);

        ConstructionStageElement GetElementFromHit(RaycastHit p_hit);
        IDeconstructAvailabilityResult GetDeconstructAvailability();
        void RefreshConstructionMode();

        ConstructionStageElement[] GetUpgradesElements();
        
        bool IgnoreFunctionalObjectPlacementDelay { get; set; }
    }
    
    /// <summary>
    /// Returned by GetDeconstructAvailability; callers read CanDeconstruct from it.
    /// </summary>
    public interface IDeconstructAvailabilityResult
    {
        bool CanDeconstruct { get; }
    }
}
