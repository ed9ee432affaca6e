using System.Windows;

namespace galmeTec
{
    public partial class App : Application
    {
    }
}
