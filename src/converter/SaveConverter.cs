/*
 * Turns a numeric save or load status into the text shown in the UI for a WPF binding. The value
 * is converted to a string and parsed as an int, so both 4 and "4" map to the same message.
 * Anything null or non-numeric shows the dash placeholder. Converting back produces nothing.
 */
using System;
using System.Windows.Data;

namespace LanleVio.converter
{
    public class SaveConverter : IValueConverter
    {
        public const string SUC = "All Success ! ";
        public const string SAVING = "Saving...";
        public const string EMP = "--------";
        public const string NO_NEED_SAVE = "No need save ! ";
        public const string PARTIAL = "Partial Finish";

        public const string LOADING = "Loading...";
        public const string NO_NEED_LOAD = "No need load !";

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                int intValue;
                if (int.TryParse(value.ToString(), out intValue))
                {
                    // The checks go 0, 1, 4, 3, 5, 6, and every other integer (for example 2, 7 or
                    // -1) falls through to the success text, so an unknown code reads as success.
                    if (intValue == 0)
                    {
                        return EMP;
                    }
                    else if (intValue == 1)
                        return SAVING;
                    else if (intValue == 4)
                        return PARTIAL;
                    else if (intValue == 3)
                        return NO_NEED_SAVE;
                    else if (intValue == 5)
                        return LOADING;
                    else if (intValue == 6)
                        return NO_NEED_LOAD;
                    else
                        return SUC;
                }
            }
            // Reached for null and for unparsable input such as "2.5" or "abc", which show the
            // same dashes as code 0.
            return EMP;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // There is no reverse mapping, so the displayed text is never turned back into a
            // status code.
            return null;
        }
    }
}
