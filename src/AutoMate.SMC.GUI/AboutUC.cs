using System.Reflection;
using System.Windows.Controls;

namespace AutoMate.SMC.GUI
{
    // The product's name and version, and the description it is given.
    public class AboutUC : UserControl
    {
        public AboutUC(string Description)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            StackPanel panel = new StackPanel();
            foreach (string line in new string[] { ((AssemblyProductAttribute)assembly.GetCustomAttribute(typeof(AssemblyProductAttribute))).Product, "Version " + assembly.GetName().Version, Description })
            {
                TextBlock text = new TextBlock();
                text.Text = line;
                panel.Children.Add(text);
            }
            this.Content = panel;
        }
    }

    // The designer's trigger list control.
    public class Triggers : UserControl
    {
    }
}
