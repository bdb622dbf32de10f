/*
 * Drives the undo button's clickable state and text colour from game state, re-checked every frame
 * instead of reacting to events. Each Update combines the game-over flag, the player's credits
 * (waived during the tutorial), the per-game undo count and the state of the current block into
 * one flag. That flag sets both the Button and its text colour, so the two never disagree.
 */
using Blocks;
using GameControl;
using UnityEngine;
using UnityEngine.UI;


    namespace UI
    {
        public class UndoButton : MonoBehaviour
        {
            [SerializeField] private Button _undoButton;
            [SerializeField] private TMPro.TMP_Text _undoButtonText;
            [SerializeField] private Color32 _originalColor32;
            [SerializeField] private Color32 _disabledColor32;
            private static GameManager _gmi;

            /// <summary>
            /// Caches GameManager.Instance on first use; if it was null then, the next access looks
            /// it up again.
            /// </summary>
            private static GameManager GMI
            {
                get
                {
                    if (_gmi == null)
                        _gmi = GameManager.Instance;
                    return _gmi;
                }
            }

            private void Update()
            {
                ChangeButtonInteractable();
            }

            /// <summary>
            /// All six conditions must hold: no game over running, enough credits, a spare undo
            /// charge, a current block, no destroy animation started and no broken block parts.
            /// </summary>
            private void ChangeButtonInteractable()
            {
                Block activeBlock = GMI.currentBlock;
                var canBeInteractable = !GMI.GameOverRunning
                                        && HasEnoughCredits
                                        && HasEnoughCharges
                                        && activeBlock != null
                                        && !activeBlock.DestroyAnimStarted()
                                        && !activeBlock.HasBrokenBlockParts();

                _undoButton.interactable = canBeInteractable;
                _undoButtonText.color = canBeInteractable ? _originalColor32 : _disabledColor32;
            }


            private static bool HasEnoughCredits
            {
                get
                {
                    // During the tutorial undo is free, so the credit check is skipped.
                    if (GMI.TutorialStart)
                        return true;

                    return GameValues.Credits >= GMI.decreaseCreditsValues.UndoButton;
                }
            }

            private static bool HasEnoughCharges
            {
                // Strict less-than: with a maximum of 3, uses 0–2 allow undo and the third use
                // disables the button.
                get { return GMI.UndoUsesAmount < GMI.UndoMaxUsesAmount; }
            }
        }
    }
