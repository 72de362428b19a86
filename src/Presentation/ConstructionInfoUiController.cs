/*
 * Drives a construction HUD panel that shows two things. The first is a progress ring for holding
 * the construct-mode toggle while the hammer is equipped. The second is a fading warning while the
 * placed construction is outside its allowed area. OnStart resolves the input and player
 * construction managers and the widgets; OnUpdate then polls hold progress every frame and, only
 * in placing mode, the IN_AREA build flag. Placing mode is tracked through the manager's begin and
 * finish events, which are subscribed on activation and dropped on deactivation.
 */
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Input.Logic;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Construction.Logic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

namespace ElleLia.VF.Construction.Presentation
{
    public class ConstructionInfoUiController : PanelController
    {
        private IInputSceneManager _inputSceneManager;
        private IConstructionPlayerManager _constructionPlayerManager;
        private CanvasGroup _changeModeCanvas;
        private Image _changeModeProgress;
        private TextMeshProUGUI _constructionIsOutsideArea;
        /// <summary>
        /// Mirrors the manager's placing state and gates all warning logic in OnUpdate.
        /// </summary>
        private bool _inPlacingMode;
        /// <summary>
        /// The IN_AREA result from the previous frame, so the warning is re-faded only when the
        /// result flips.
        /// </summary>
        private bool _prevPassCondition;
        /// <summary>
        /// Forces a warning fade on the first placing tick after activation or a begin event, when
        /// _prevPassCondition may still hold an older result.
        /// </summary>
        private bool _firstTick;

        public ConstructionInfoUiController(ref PanelControllerBaseData p_baseData) : base(ref p_baseData) { }

        public override void OnStart()
        {
            base.OnStart();
            _inputSceneManager = SceneContainer.GetElement<IInputSceneManager>();
            _constructionPlayerManager = SceneContainer.Project.Player.GetElement<IConstructionPlayerManager>();
            // Element index 1 of PanelElements must hold the progress canvas, fill image and
            // warning text, since all three lookups depend on that layout.
            _changeModeCanvas = PanelReferences.PanelElements[1].GetReference<CanvasGroup>("Progress_Canvas");
            _changeModeProgress = PanelReferences.PanelElements[1].GetReference<Image>("Progress");
            _constructionIsOutsideArea = PanelReferences.PanelElements[1].GetReference<TextMeshProUGUI>("Text");
            _changeModeCanvas.alpha = 0f;
            _changeModeProgress.fillAmount = 0f;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            
            if (_constructionPlayerManager.HasEquipHammer)
            {
                var l_hold = _inputSceneManager.GameplayInputLayout.ToggleConstructMode.CurrentHoldProgress;
                
                // The ring fades in over the first eighth of the hold: a hold of 0.0625 gives
                // alpha 0.5, and anything from 0.125 up gives 1.
                var l_alpha = Mathf.Lerp(0f, 1f, Mathf.Clamp01(l_hold / 0.125f));
                
                // A completed hold (1 or more) hides the ring and empties the fill rather than
                // leaving it full.
                if (l_hold >= 1)
                {
                    l_hold = 0f;
                    l_alpha = 0f;
                }

                _changeModeCanvas.alpha = l_alpha;
                _changeModeProgress.fillAmount = l_hold;
            }
            else
            {
                _changeModeCanvas.alpha = 0f;
            }

            if (!_inPlacingMode)
            {
                return;
            }

            // CurrentPlacingConstruction is read without a null check, so this expects the manager
            // to have a placing construction whenever _inPlacingMode is true.
            var l_passed = _constructionPlayerManager.CurrentPlacingConstruction.PassedBuildConditions
                .HasFlag(ConstructionBuildCondition.IN_AREA);
            
            if (_firstTick)
            {
                _firstTick = false;
                // DOKill stops any running fade before a new one starts, so two tweens never
                // compete for the text alpha; it fades to 0 inside the area and to 1 outside.
                _constructionIsOutsideArea.DOKill();
                _constructionIsOutsideArea.DOFade(l_passed ? 0f : 1f, .3f);
            }

            // After the first tick the fade restarts only on a change, so the 0.3 s tween is not
            // restarted every frame.
            if (l_passed != _prevPassCondition)
            {
                _constructionIsOutsideArea.DOKill();
                _constructionIsOutsideArea.DOFade(l_passed ? 0f : 1f, .3f);
            }

            _prevPassCondition = l_passed;
        }

        public override void ActivationLogic()
        {
            // Removing each handler before adding it keeps repeated activations from subscribing
            // it twice.
            _constructionPlayerManager.OnBeginPlacing -= BeginPlacingHandler;
            _constructionPlayerManager.OnBeginPlacing += BeginPlacingHandler;
            _constructionPlayerManager.OnFinishPlacing -= FinishPlacingHandler;
            _constructionPlayerManager.OnFinishPlacing += FinishPlacingHandler;
            // The placing state is taken from the manager, so a placement begun while the panel
            // was inactive is still picked up, and its warning is set afresh on the next tick.
            _inPlacingMode = _constructionPlayerManager.InPlacingMode;
            _firstTick = true;
            
            // Guarded because the text reference is only assigned in OnStart.
            if (_constructionIsOutsideArea != null)
                _constructionIsOutsideArea.alpha = 0f;
            
            base.ActivationLogic();
        }

        public override void DeactivationLogic()
        {
            _constructionPlayerManager.OnBeginPlacing -= BeginPlacingHandler;
            _constructionPlayerManager.OnFinishPlacing -= FinishPlacingHandler;
            // ActivationLogic reads the state from the manager again, so clearing it here drops
            // nothing.
            _inPlacingMode = false;
            base.DeactivationLogic();
        }
        
        private void BeginPlacingHandler()
        {
            _inPlacingMode = true;
            _firstTick = true;
        }

        private void FinishPlacingHandler()
        {
            _inPlacingMode = false;
            // The warning is faded out here because OnUpdate stops touching it once _inPlacingMode
            // is false.
            _constructionIsOutsideArea.DOKill();
            _constructionIsOutsideArea.DOFade(0f, .3f);
        }
    }
}
