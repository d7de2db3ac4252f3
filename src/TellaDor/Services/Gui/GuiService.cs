using UnityEngine;

namespace TellaDor.Services.Gui
{
    /// <summary>
    /// Shows a popup as a log line, held for its seconds.
    /// </summary>
    public class GuiService : IGuiService
    {
        public void ShowMessageInPopupForSeconds(string title, string message, float seconds)
        {
            Debug.Log($"[popup {seconds} s] {title}: {message}");
        }
    }
}
