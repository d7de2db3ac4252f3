using System.Collections.Generic;

namespace TellaDor.HUD
{
    /// <summary>
    /// The ID-digit entry: the screen it is on, its descriptor, its buttons and the event sent
    /// when the digits are confirmed.
    /// </summary>
    public class HCOM_CPFDigits : HComponent
    {
        protected IHScreen _screen;
        protected HDES_CPFDigits _descriptorCpfDigits;
        protected string _fsmCpfReadEvent;
        protected List<HWidget> hudElements = new List<HWidget>();

        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            _screen = screen;
            _descriptorCpfDigits = descriptor as HDES_CPFDigits;
        }
    }
}
