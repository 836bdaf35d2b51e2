/*
 * Declares the parameterless, no-result callback type used for the adorners' events.
 */
using System.Windows;
using System.Windows.Controls;

namespace Adorners
{
    public delegate void ActionHandler();
}
