namespace TellaDor.Services.Gui
{
    /// <summary>
    /// Messages shown to the trainee.
    /// </summary>
    public interface IGuiService
    {
        void ShowMessageInPopupForSeconds(string title, string message, float seconds);
    }
}
