/*
 * Tracks one buildable element: its placement, its blueprint, and the items and large resources it
 * needs against those delivered so far. InitializeElement or ChangeElement builds the resource
 * arrays from the blueprint, and those arrays must exist before AddResource,
 * AreAllResourcesDelivered or Progress are used. Deliveries arrive through the two AddResource
 * overloads, each raising events. ConstructElement marks the element built and drops the resource
 * subscribers. Save writes the flags to register slots 0 to 2, one runtime register per item
 * stack, and the large-resource amounts to slot 3. Load reads them back, restoring large resources
 * at once and items through later load callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Items.Data;
using ElleLia.VF.LargeResources.Data;
using ElleLia.VF.LargeResources.Logic;
using ElleLia.Core.Save.Logic;
using ModestTree;

namespace ElleLia.VF.Construction.Data
{
    [Serializable]
    public class ConstructionStageElement
    {
        public const string SAVE_REGISTER_ID = "1653c8bd-3dc0-4090-a17f-de4d74c5393a";

        /// <summary>
        /// StageIndex and Index travel in OnResourcesUpdate and OnElementConstructed, so listeners
        /// can locate the element.
        /// </summary>
        public int StageIndex;
        public int Index;
        [HideInInspector] public string Guid;
        public Vector3 DefaultPosition;
        public Quaternion DefaultRotation;
        public Vector3 DefaultScale = Vector3.one;

        [SerializeField] public bool IsUpgradingElement;
        [SerializeField] public string UpgradingElementID;

        /// <summary>
        /// The blueprint supplies the needed items, the needed large resources and the IsUpgrade
        /// flag.
        /// </summary>
        [SerializeField, HideInInspector] private StageElementBlueprintSO _blueprint;

        /// <summary>
        /// These runtime fields are private and not marked for serialization, so they stay empty
        /// after deserialization or Copy until SetResources rebuilds them.
        /// </summary>
        private IObjectContainer _objContainer;
        private ItemStack[] _neededResources;
        private ItemStack[] _deliveredResources;
        private LargeResourceReference[] _neededLargeResources;
        private LargeResourceReference[] _deliveredLargeResources;

        /// <summary>
        /// Counts item amounts and large-resource units together. For example, 10 planks plus 2
        /// large resources gives 12.
        /// </summary>
        private int _neededResourcesOverallAmount;
        private int _deliveredResourcesOverallAmount;

        public StageElementBlueprintSO Blueprint
        {
            get => _blueprint;
            set => _blueprint = value;
        }

        public ItemStack[] NeededResources => _neededResources;
        public ItemStack[] DeliveredResources => _deliveredResources;
        public LargeResourceReference[] NeededLargeResources => _neededLargeResources;
        public LargeResourceReference[] DeliveredLargeResources => _deliveredLargeResources;

        /// <summary>
        /// A missing blueprint counts as not being an upgrade.
        /// </summary>
        public bool IsUpgrade => _blueprint?.IsUpgrade ?? false;
        /// <summary>
        /// Uses the combined counters. For example, 6 delivered out of 12 needed gives 0.5.
        /// </summary>
        public float Progress => (float)_deliveredResourcesOverallAmount / _neededResourcesOverallAmount;

        public bool IsConstructed { get; private set; }
        public bool IsAvailable { get; private set; }
        public bool IsHidden { get; private set; }

        public event Action<Item, int> OnResourcesAdded;
        public event Action<ILargeResourceInteractableManager> OnLargeResourcesAdded;
        /// <summary>
        /// Carries (StageIndex, Index). ConstructElement clears this event and the other resource
        /// events, but the availability and visibility events keep their subscribers.
        /// </summary>
        public event Action<int, int> OnResourcesUpdate;
        public event Action<int, int> OnElementConstructed;
        public event Action<ConstructionStageElement> OnChangedAvailability;
        public event Action<ConstructionStageElement> OnChangedVisibility;

        public ConstructionStageElement(int p_stageIndex, int p_index, string p_guid)
        {
            StageIndex = p_stageIndex;
            Index = p_index;
            Guid = p_guid;
        }

        public ConstructionStageElement(int p_stageIndex, int p_index, string p_guid, StageElementBlueprintSO p_blueprint, Vector3 p_defaultPosition, Quaternion p_defaultRotation, Vector3 p_defaultScale)
            : this(p_stageIndex, p_index, p_guid)
        {
            _blueprint = p_blueprint;
            DefaultPosition = p_defaultPosition;
            DefaultRotation = p_defaultRotation;
            DefaultScale = p_defaultScale;
        }

        private ConstructionStageElement() { }

        /// <summary>
        /// Copies definition fields only and shares the same blueprint asset. Arrays, flags,
        /// counters and event subscribers stay at their defaults, so the copy needs
        /// InitializeElement before use.
        /// </summary>
        public ConstructionStageElement Copy() => new ConstructionStageElement
        {
            StageIndex = StageIndex,
            Index = Index,
            Guid = Guid,
            _blueprint = Blueprint,
            DefaultPosition = DefaultPosition,
            DefaultRotation = DefaultRotation,
            DefaultScale = DefaultScale,
            IsUpgradingElement = IsUpgradingElement,
            UpgradingElementID = UpgradingElementID
        };

        /// <summary>
        /// Keeps the container, which SetResources uses to create item instances in its scene. With
        /// no blueprint it logs an error and leaves every resource array null.
        /// </summary>
        public void InitializeElement(IObjectContainer p_container)
        {
            if (_blueprint == null)
            {
                Debug.LogError("Blueprint is null!");
                return;
            }

            _objContainer = p_container;
            SetResources();

            // This ModestTree assertion checks that the needed and delivered item arrays align
            // index for index. AddResource and AreAllResourcesDelivered rely on that alignment.
            Assert.IsEqual(_deliveredResources.Length, _neededResources.Length);
        }

        /// <summary>
        /// Rebuilds every array from the new blueprint, using the container stored by
        /// InitializeElement. This clears delivered progress and the constructed flag.
        /// </summary>
        public void ChangeElement(StageElementBlueprintSO p_blueprint)
        {
            Blueprint = p_blueprint;
            SetResources();
        }

        public void SetAvailability(bool p_mode)
        {
            // A built element keeps its availability and raises no event.
            if (IsConstructed)
            {
                return;
            }

            IsAvailable = p_mode;
            OnChangedAvailability?.Invoke(this);
        }

        public void SetHidden(bool p_mode)
        {
            // No change check is made, so the event fires even when the value is unchanged.
            IsHidden = p_mode;
            OnChangedVisibility?.Invoke(this);
        }

        private void SetResources()
        {
            IsConstructed = false;
            // A regular element starts available, while an upgrade element starts unavailable.
            IsAvailable = !_blueprint.IsUpgrade;
            InitializeNeededItemsResources();
            InitializeNeededLargeResources();

            // Needs the item and large-resource arrays filled first. The delivered count restarts
            // at zero.
            _neededResourcesOverallAmount = _neededResources.Select(x => x.Amount).Sum() + _neededLargeResources.Select(x => x.Amount).Sum();
            _deliveredResourcesOverallAmount = 0;
        }

        private void InitializeNeededItemsResources()
        {
            _neededResources = new ItemStack[_blueprint.NeededResources.ItemsArray.Length];
            _deliveredResources = new ItemStack[_blueprint.NeededResources.ItemsArray.Length];

            for (int i = 0; i < _blueprint.NeededResources.ItemsArray.Length; i++)
            {
                int amount = _blueprint.NeededResources.ItemsArray[i].GetAmount();
                // One Item instance per requirement is created in the container's scene and shared
                // by the needed and delivered stacks at the same index. The delivered stack starts
                // at 0.
                Item item = _blueprint.NeededResources.ItemsArray[i].ItemScheme.CreateEntityInstance(_objContainer.Scene);
                _neededResources[i] = new ItemStack(_objContainer.Scene, item, amount);
                _deliveredResources[i] = new ItemStack(_objContainer.Scene, item, 0);
            }
        }

        private void InitializeNeededLargeResources()
        {
            _neededLargeResources = new LargeResourceReference[_blueprint.NeededLargeResources.Length];
            _deliveredLargeResources = new LargeResourceReference[_blueprint.NeededLargeResources.Length];

            for (int i = 0; i < _blueprint.NeededLargeResources.Length; i++)
            {
                LargeResourceReference overallNeeded = _blueprint.NeededLargeResources[i];
                // Creates new references instead of reusing the blueprint's own, so raising
                // delivered amounts never writes into the blueprint asset.
                _neededLargeResources[i] = new LargeResourceReference(overallNeeded.Type, overallNeeded.Amount);
                _deliveredLargeResources[i] = new LargeResourceReference(overallNeeded.Type, 0);
            }
        }

        /// <summary>
        /// Adds to the first stack with the same item ID that is not yet full. For example, with 5
        /// needed, 3 delivered and 4 offered, it adds 2, and the events report 2. It returns false
        /// when the element is built, no stack matches, or every matching stack is full. The caller
        /// learns the accepted amount only through OnResourcesAdded.
        /// </summary>
        public bool AddResource(Item p_resource, int p_amount)
        {
            if (IsConstructed)
            {
                return false;
            }

            for (int i = 0; i < _deliveredResources.Length; i++)
            {
                if (_deliveredResources[i].Item.ID != p_resource.ID)
                {
                    continue;
                }

                if (_deliveredResources[i].Amount >= _neededResources[i].Amount)
                {
                    continue;
                }

                // Clamped to what is still needed, so a stack never exceeds its requirement and
                // AreAllResourcesDelivered, which checks exact equality, can pass.
                p_amount = Math.Min(p_amount, _neededResources[i].Amount - _deliveredResources[i].Amount);
                _deliveredResources[i].Amount += p_amount;
                _deliveredResourcesOverallAmount += p_amount;
                OnResourcesAdded?.Invoke(p_resource, p_amount);
                OnResourcesUpdate?.Invoke(StageIndex, Index);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each call delivers exactly one unit to the first matching entry that still needs more.
        /// </summary>
        public bool AddResource(ILargeResourceInteractableManager p_largeResource)
        {
            if (IsConstructed)
            {
                return false;
            }

            for (int i = 0; i < _deliveredLargeResources.Length; i++)
            {
                if (_deliveredLargeResources[i].ID != p_largeResource.Type.ElementID || _deliveredLargeResources[i].Amount >= _neededLargeResources[i].Amount)
                {
                    continue;
                }

                _deliveredLargeResources[i].Amount++;
                _deliveredResourcesOverallAmount++;
                OnLargeResourcesAdded?.Invoke(p_largeResource);
                OnResourcesUpdate?.Invoke(StageIndex, Index);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only item stacks are cleared; delivered large resources keep their amounts, and the
        /// overall counter keeps counting them.
        /// </summary>
        public void ResetResources()
        {
            // For example, with 3 large-resource units and 7 items delivered, the counter becomes
            // 3.
            _deliveredResourcesOverallAmount = _deliveredLargeResources.Sum(x => x.Amount);
            for (int i = 0; i < _deliveredResources.Length; i++) _deliveredResources[i].Amount = 0;
            OnResourcesUpdate?.Invoke(StageIndex, Index);
        }

        public void ConstructElement()
        {
            // Returns early on a second call, so OnElementConstructed fires at most once per built
            // state.
            if (IsConstructed)
            {
                return;
            }

            IsConstructed = true;
            // The event is raised before the handlers are cleared, so current listeners still
            // receive it.
            OnElementConstructed?.Invoke(StageIndex, Index);

            OnResourcesAdded = null;
            OnLargeResourcesAdded = null;
            OnResourcesUpdate = null;
            OnElementConstructed = null;
        }

        /// <summary>
        /// Needs exact equality per entry; AddResource never overfills a stack.
        /// </summary>
        public bool AreAllResourcesDelivered()
        {
            // Needs initialized arrays, and compares the needed and delivered stacks at the same
            // index.
            for (int i = 0; i < _neededResources.Length; i++)
            {
                if (_deliveredResources[i].Amount != _neededResources[i].Amount)
                {
                    return false;
                }
            }

            for (int i = 0; i < _neededLargeResources.Length; i++)
            {
                if (_deliveredLargeResources[i].Amount != _neededLargeResources[i].Amount) return false;
            }

            return true;
        }

        public void Save(ISaveRegisterController p_register, IObjectContainer p_container)
        {
            // Slots 0 to 2 always hold the flags. A built or uninitialized element stops after
            // them, with no item registers and no slot 3.
            p_register.SetValue(0, IsAvailable);
            p_register.SetValue(1, IsConstructed);
            p_register.SetValue(2, IsHidden);

            if (IsConstructed || _deliveredResources == null || _deliveredLargeResources == null)
            {
                return;
            }

            // Uses the first items database found in the project.
            var itemDatabase = p_container.Scene.Project.Databases.GetDatabasesOfType<ItemsDatabaseSO>(true)[0];
            // Resolves the register configuration for each item stack through a fixed GUID entry
            // in the save elements database.
            var loadConfig = p_container.Scene.Project
                .GetElement<ElleLia.VF.Save.Logic.ISaveProjectManager>(true).SaveElementsDatabase
                .GuidToRegister[new System.Guid("451e793c-5952-4aeb-a1de-0c97e9f911ef")];

            for (int i = 0; i < _deliveredResources.Length; i++)
            {
                // The loop variable is copied because a C# for-loop shares one variable across
                // iterations. Without the copy, every callback would see the final index when it
                // runs at save time.
                int index = i;
                System.Guid loadingCreatedRegGuid = p_register.CreateRuntimeRegister(loadConfig);
                p_register.SubscribeRuntimeRegisterSaveCallback(loadingCreatedRegGuid, register =>
                {
                    _deliveredResources[index].Save(register, itemDatabase);
                });
            }

            // Keyed by the type's element ID, so two entries of the same type collapse into the
            // later entry's amount.
            var largeResources = new Dictionary<UintID, int>();
            for (int i = 0; i < _deliveredLargeResources.Length; i++)
            {
                largeResources[_deliveredLargeResources[i].Type.ElementID] = _deliveredLargeResources[i].Amount;
            }
            p_register.SetValue(3, largeResources);
        }

        public void Load(ILoadRegisterController p_register, IObjectContainer p_container)
        {
            // Load reads slots 0 to 2 in the same order that Save wrote them.
            IsAvailable = p_register.GetValue<bool>(0);
            bool isConstructed = p_register.GetValue<bool>(1);
            IsHidden = p_register.GetValue<bool>(2);

            // Resets the counter before anything is restored. SetHidden and the availability event
            // then bring listeners in line with the loaded flags.
            _deliveredResourcesOverallAmount = 0;
            SetHidden(IsHidden);
            OnChangedAvailability?.Invoke(this);

            // A built element goes through ConstructElement, which fires OnElementConstructed and
            // clears the resource events. Nothing else is restored for it.
            if (isConstructed)
            {
                ConstructElement();
                return;
            }

            // Save leaves slot 3 out for an element whose resources were never set up (an upgrade of a later stage).
            Dictionary<UintID, int> largeResourcesIDs = p_register.GetValue<Dictionary<UintID, int>>(3, true) ?? new Dictionary<UintID, int>();
            // An unknown type ID, or a type missing from this element, logs an error and is
            // skipped. Each match replaces its amount and adds that amount to the counter.
            foreach (var pair in largeResourcesIDs)
            {
                var type = p_container.Scene.Project.Databases.GetDatabaseElement<LargeResourceTypeSO>(pair.Key);
                if (type == null)
                {
                    Debug.LogError($"Failed to find large resource type of ID \"{pair.Key}\"");
                    continue;
                }

                LargeResourceReference reference = _deliveredLargeResources.FirstOrDefault(x => x.Type == type);
                if (reference == null)
                {
                    Debug.LogError($"Failed to find fill resource \"{type.name}\" in construction stage element \"{_blueprint.name}\"");
                    continue;
                }

                reference.Amount = pair.Value;
                _deliveredResourcesOverallAmount += reference.Amount;
            }

            // Raised before the items are restored, because item amounts arrive later through the
            // load callbacks below.
            OnResourcesUpdate?.Invoke(StageIndex, Index);

            // Load delivered items
            var itemDatabase = p_container.Scene.Project.Databases.GetDatabasesOfType<ItemsDatabaseSO>(true)[0];
            // Item stacks are restored by runtime-register load callbacks rather than here. Their
            // amounts reach the counter only when those callbacks run.
            p_register.SubscribeRuntimeRegisterLoadCallback(register =>
            {
                LoadDeliveredItem(register, p_container.Scene, itemDatabase);
            });
        }

        /// <summary>
        /// Matches the loaded stack to the first delivered stack with the same item ID, then
        /// overwrites its amount, adds to the counter and raises an update. A stack with no match
        /// logs an error.
        /// </summary>
        private void LoadDeliveredItem(ILoadRegisterController p_register, ISceneContainer p_container, ItemsDatabaseSO p_itemDatabase)
        {
            ItemStack.CreateAndLoad(p_register, p_container, p_itemDatabase, (stack) =>
            {
                ItemStack itemStack = _deliveredResources.FirstOrDefault(x => x.Item.ID == stack.Item.ID);
                if (itemStack == null)
                {
                    Debug.LogError($"Failed to load \"{stack.Item.Name}\" amount in \"{_blueprint.name}\"");
                    return;
                }

                itemStack.Amount = stack.Amount;
                _deliveredResourcesOverallAmount += stack.Amount;
                OnResourcesUpdate?.Invoke(StageIndex, Index);
            });
        }

        #region EDITOR_ONLY_TEXT_GENERATORS

        private System.Collections.IEnumerable Editor_GetElementsGuids() => null;

        #endregion
    }
}
