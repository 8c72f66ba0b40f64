/*
 * Attached "Activited" flag of buttons (VerButton starts with it false), for styles that show an
 * activated state.
 */
using System.Windows;

namespace LanleVio.common
{
    public class AttachedPropButton
    {
        public static readonly DependencyProperty ActivitedProperty =
        DependencyProperty.RegisterAttached("Activited",
        typeof(bool), typeof(AttachedPropButton),
        new PropertyMetadata(false));

        public static void SetActivited(DependencyObject element, bool value)
        {
            element.SetValue(ActivitedProperty, value);
        }

        public static bool GetActivited(DependencyObject element)
        {
            return (bool)element.GetValue(ActivitedProperty);
        }
    }
}
