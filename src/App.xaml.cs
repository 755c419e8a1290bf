using System.Windows;

namespace LIVE204
{
    public partial class App : Application
    {
    }
}
