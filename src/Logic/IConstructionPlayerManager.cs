/*
 * Declares the per-player construction contract: a placement mode entered with a blueprint and
 * left again, the current and previous construct or deconstruct mode, and events around placing,
 * mode changes, height changes and each placing tick. It also carries the logic-manager and
 * savable-manager contracts.
 */
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Helpers;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Save.Logic;
using UnityEngine;

namespace ElleLia.VF.Construction.Logic
{
    public interface IConstructionPlayerManager : ILogicManager<IObjectContainer>, ISavableObjectManager
    {
        bool InPlacingMode { get; }
        bool HasEquipHammer { get; }
        
        Vector3 PlacePos { get; }

        ConstructionBlueprintSO CurrentPlacingBlueprint { get; }
        ConstructionObjectManager CurrentPlacingConstruction { get; }

        PlayerConstructionMode CurrentMode { get; }
        PlayerConstructionMode PrevMode { get; }

        event Action OnBeginPlacing;
        event Action OnFinishPlacing;
        event Action OnModeChange;

        event Action<float> OnChangeConstructionHeight;
        event BoolDelegate<Vector3> OnTickPlacing;

        void EnterPlacingMode(ConstructionBlueprintSO p_blueprint);
        void ExitPlacingMode();

        /// <summary>
        /// The bool result lets a caller tell whether the module swap on the selected element took
        /// place.
        /// </summary>
        bool ChangeModuleForSelectedElement(StageElementBlueprintSO p_newModuleBlueprint);
    }
}
