/*
 * Builds a row of digit buttons inside the descriptor's grid each time the component is shown, one
 * button for each unit of the "Product_CPFDigits" configuration value. InitializeComponent keeps
 * the screen and descriptor, and ShowComponent starts PopulateScreen with them. PopulateScreen
 * clears the grid's old children and waits a frame. It then adds one "CPFDigit" resource per
 * digit, chains each button's rightButton to the next one and registers each widget in
 * hudElements. A second coroutine keeps the help group invisible for five seconds after each show.
 */
using System.Collections;
using System.Collections.Generic;
using TellaDor.Configuration;
using TellaDor.Services;
using TellaDor.Services.Telemetry;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace TellaDor.HUD
{
    public class HCOM_DinamicCpfDigits : HCOM_CPFDigits
    {
        [Inject] private IConfiguration _configuration;
        [Inject] private IInputService input;

        /// <summary>
        /// Kept so that every ShowComponent can rebuild the grid from the same descriptor.
        /// </summary>
        private IHComponentDescriptor _descriptor;

        /// <summary>
        /// The help group is hidden through its CanvasGroup alpha, so it stays active and keeps its
        /// layout space while invisible.
        /// </summary>
        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            base.InitializeComponent(screen, descriptor);

            _screen = screen;
            _descriptor = descriptor;

            _descriptorCpfDigits.infoHelpGroup.GetComponent<CanvasGroup>().alpha = 0f;

        }

        public override void ShowComponent(object screenData)
        {
            // PopulateScreen is a coroutine, so the new buttons do not exist yet when
            // base.ShowComponent runs below; they appear over the following frames.
            StartCoroutine(PopulateScreen(_screen, _descriptor));
            _descriptorCpfDigits.infoHelpGroup.GetComponent<CanvasGroup>().alpha = 0f;
            // Each show starts its own timer. Two shows within five seconds leave two timers, and
            // the first to finish makes the icon visible.
            StartCoroutine(ShowInfoIcon());
            base.ShowComponent(screenData);
        }

        private IEnumerator ShowInfoIcon()
        {
            // The help icon stays hidden (alpha 0 from ShowComponent) for five seconds after each
            // show.
            yield return new WaitForSeconds(5);
            _descriptorCpfDigits.infoHelpGroup.GetComponent<CanvasGroup>().alpha = 1f;
        }

        private IEnumerator PopulateScreen(IHScreen screen, IHComponentDescriptor descriptor)
        {
            // Reassigns the field from the descriptor argument; an object that is not an
            // HDES_CPFDigits gives null here.
            _descriptorCpfDigits = descriptor as HDES_CPFDigits;

            Transform parent = _descriptorCpfDigits.grid.transform;

            if (parent.childCount > 0) // clear grid
            {
                // Walks from the last child down, so the indices still to visit stay valid if a
                // destroy removes the child at once.
                for (int i = parent.childCount - 1; i >= 0; i--)
                {
                    HUDTools.Destroy(parent.GetChild(i).gameObject);
                }
            }

            // Gives the removal a frame before new digits are added to the same grid.
            yield return new WaitForEndOfFrame();

            // The result of the lookup is ignored. The loop counts from 1 to numberOfDigits, so a
            // value of 3 creates Digit_1, Digit_2 and Digit_3.
            _configuration.TryGetValue("Product_CPFDigits", out int numberOfDigits);
            Button firstButton = null;
            HUD_E_CPFDigit lastCreatedButton = null;
            for (int i = 1; i <= numberOfDigits; i++)
            {
                // Loaded on every pass. If it is missing, that pass adds nothing but still waits a
                // frame below.
                GameObject prefabCpfDigit = Resources.Load<GameObject>("CPFDigit");
                if (prefabCpfDigit != null && _descriptorCpfDigits != null)
                {
                    GameObject newDigit = HUDTools.AddChild(_descriptorCpfDigits.grid.gameObject, prefabCpfDigit);
                    newDigit.name = "Digit_" + i.ToString();

                    GameObject holder = newDigit.transform.Find("Button").gameObject;

                    HUD_E_CPFDigit button = holder.GetComponent<HUD_E_CPFDigit>();
                    button.Init(input);
                    HWidget hudButton = holder.GetComponent<HWidget>();
                    Button unityButton = holder.GetComponent<Button>();
                    if (i == 1)
                    {
                        firstButton = unityButton;
                    }

                    hudButton.ParentComponent = this;
                    hudElements.Add(hudButton);

                    if (i == numberOfDigits)
                    {
                        // Set only when the last digit is built.
                        _fsmCpfReadEvent = _descriptorCpfDigits.CPFConfirmReadEventName;
                    }

                    // Links the previous digit to this one, so Digit_1.rightButton is Digit_2's
                    // holder; nothing here sets a right neighbour for the last digit.
                    if (ObjectUtil.IsNotNull(lastCreatedButton))
                        lastCreatedButton.rightButton = holder;

                    lastCreatedButton = button;
                }

                // One frame per digit, so N digits take N frames. The layout and selection below
                // are applied again after each new digit.
                yield return new WaitForEndOfFrame();

                if (firstButton != null)
                {
                    // The first digit becomes the screen's first selectable and the EventSystem's
                    // selection. The grid is laid out first so that positions are current.
                    screen.firstSelectableObject = firstButton.gameObject;

                    LayoutGroup layout = _descriptorCpfDigits.grid as LayoutGroup;
                    layout.SetLayoutHorizontal();
                    layout.SetLayoutVertical();

                    EventSystem.current.SetSelectedGameObject(firstButton.gameObject);
                }
            }
        }
    }
}
