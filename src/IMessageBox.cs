/*
 * Contract for showing a titled message with an icon and caller-named buttons, returning a string
 * result.
 */
namespace com.sap.nw.nwbc.config
{
    public interface IMessageBox
    {
        string Show(string title, string message, MessageIcon icon, bool preventShutDownOnClosing, string optionalDefaultButton, params string[] buttons);
        /// <summary>
        /// Adds a choice id and persistence flag; willExpireIn defaults to TimeSpan.Zero, and
        /// buttons stays last as params.
        /// </summary>
        string Show(string title, string message, MessageIcon icon, bool preventShutDownOnClosing, string optionalDefaultButton, string choiceId, bool permanentlyPersistChoice, bool canChoiseExpire = false, /*optional*/ System.TimeSpan willExpireIn = default(System.TimeSpan), params string[] buttons);
    }
}
