/*
 * Empty EventArgs base shared by the notification and worksheet operation argument classes.
 */
using System;

namespace EvteRia.CustomEventArgs
{
    public class BaseEventArgs : EventArgs
    {
    }
}
