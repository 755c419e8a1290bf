/*
 * Shows an LED state on a WPF Border: a green background for led_green, and no background brush
 * for any other state.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace LIVE204
{
    public static class XCover
    {
        public enum LED_Status
        {
            led_default,
            led_green
        }

        public static void setLedStatus(LED_Status status, Border rec)
        {
            rec.Background = status == LED_Status.led_green ? Brushes.Green : null;
        }
    }
}
