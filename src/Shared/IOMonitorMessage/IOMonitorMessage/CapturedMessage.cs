/*
 * Pairs a captured IMessage with a flag that says whether it is displayed. The message is fixed at
 * construction, but the flag can be changed later through IsDisplayed.
 */
namespace Agilent.TMFramework.InstrumentIO.Tracing
{
    internal class CapturedMessage
    {
        private IMessage _message;
        private bool _isDisplayed;

        public CapturedMessage(IMessage message, bool isDisplayed)
        {
            _message = message;
            _isDisplayed = isDisplayed;
        }
        public IMessage Message
        {
            get
            {
                return _message;
            }
        }
        public bool IsDisplayed
        {
            get
            {
                return _isDisplayed;
            }
            set
            {
                _isDisplayed = value;
            }
        }
    }
}
