/*
 * Builds the common dialog layout: a main element that fills the control, with a right-aligned row
 * of buttons along the bottom. CreateButton makes buttons of one size and margin with their click
 * handler already attached, ready to pass to Arrange.
 */
using System.Windows;
using System.Windows.Controls;

namespace AutoMate.SMC.GUI
{
    public static class ControlLayout
    {
        // A panel of buttons under the main part.
        public static void Arrange(ContentControl Control, UIElement Main, params Button[] Buttons)
        {
            StackPanel buttons = new StackPanel();
            buttons.Orientation = Orientation.Horizontal;
            // Right alignment keeps the row at its natural width, at the lower right.
            buttons.HorizontalAlignment = HorizontalAlignment.Right;
            foreach (Button button in Buttons)
                buttons.Children.Add(button);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            // DockPanel lets its last child fill the space left over, so the bottom-docked buttons
            // must be added before Main.
            panel.Children.Add(Main);
            Control.Content = panel;
        }
        public static Button CreateButton(string Text, RoutedEventHandler Handler)
        {
            Button button = new Button();
            button.Content = Text;
            button.Margin = new Thickness(4);
            // Buttons keep at least 75 units of width, however short their text.
            button.MinWidth = 75;
            button.Click += Handler;
            return button;
        }
    }
}
