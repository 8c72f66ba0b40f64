// Replacement for MahApps.Metro's MahApps.Metro.Controls.Dialogs namespace (outside library): the callers only import it,
// so it holds just the dialog style key that namespace offers.
namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative
    }
}
