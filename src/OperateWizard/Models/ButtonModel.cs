/*
 * Holds one menu button: the command text to run, its display name, a note and an optional icon
 * path.
 */
namespace Alrato.DiG.CAD.Main.OperateWizard.Models
{
    public class ButtonModel
    {
        public ButtonModel(string cmd, string cmdName, string cmdNote)
        {
            Cmd = cmd;
            CmdName = cmdName;
            CmdNote = cmdNote;
        }

        public string Cmd { get; set; }
        public string CmdName { get; set; }
        public string CmdNote { get; set; }

        /// <summary>
        /// Left null when the row names no icon and when neither the icon nor the fallback file
        /// exists.
        /// </summary>
        public string ImageSource { get; set; }
    }
}
