/*
 * Shows modal OK boxes: errors with an error icon and the level's name as caption, and information
 * with a caption the caller gives.
 */
using System.Windows.Forms;

namespace Talmevik.Common.Utility
{
    public enum eErrroLevel
    {
        Error
    }

    /// <summary>
    /// Message boxes shared by the library's forms and classes.
    /// </summary>
    public static class GeneralUtils
    {
        public static void ShowErrorMessage(string message, eErrroLevel level)
        {
            // With Error, the only level, the caption reads "Error".
            MessageBox.Show(message, level.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowInformationMessage(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
