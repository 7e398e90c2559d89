/*
 * Turns a RoutedUICommand into the display text of its first key gesture, such as the Alt and F4
 * gesture of CustomCommands.Exit, using the thread's current culture rather than the culture
 * argument.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Input;


namespace EvteRia.Converters
{
    public class RoutedUICommandToInputGestureTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is RoutedUICommand routedUICommand)
            {
                var gestureCollection = routedUICommand.InputGestures;
                
                // Only index 0 is checked, so a command whose first gesture is a MouseGesture
                // gives no text even if a later gesture is a KeyGesture.
                if (gestureCollection is not null &&
                    gestureCollection.Count > 0 &&
                    gestureCollection[0] is KeyGesture keyGesture)
                {
                    return keyGesture.GetDisplayStringForCulture(System.Globalization.CultureInfo.CurrentCulture);
                }
            }

            // DoNothing leaves the bound target's value unchanged instead of clearing it.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
