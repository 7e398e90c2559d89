/*
 * Creates the Exit routed command once, in the static constructor, with Exit as both text and name
 * and Alt+F4 as its gesture.
 */
using System.Windows.Input;

namespace EvteRia.Commands
{
    public static class CustomCommands
    {
        public static readonly RoutedUICommand Exit;
       
        
        static CustomCommands()
        {
            // These gestures become the command's InputGestures, which the gesture text converter
            // reads to show the shortcut.
            Exit = new RoutedUICommand
            (
                "Exit",                         //Text property
                "Exit",                         //Name
                typeof(CustomCommands),       //Owner type
                new InputGestureCollection      //List of gestures
                {
                    new KeyGesture(Key.F4, ModifierKeys.Alt)
                }
            );
        }
    }
}
