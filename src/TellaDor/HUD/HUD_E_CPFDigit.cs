using TellaDor.Services;
using UnityEngine;

namespace TellaDor.HUD
{
    /// <summary>
    /// One button of the ID-digit entry, linked to the digit on its right.
    /// </summary>
    public class HUD_E_CPFDigit : MonoBehaviour
    {
        public GameObject rightButton;
        private IInputService _input;

        public void Init(IInputService input)
        {
            _input = input;
        }
    }
}
