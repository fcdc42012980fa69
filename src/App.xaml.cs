using System.Windows;

namespace IxteTix
{
    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application
    {
    }
}
