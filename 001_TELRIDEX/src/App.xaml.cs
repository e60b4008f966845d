using System.Windows;

namespace TELRIDEX
{
    public partial class App : Application
    {
    }
}
