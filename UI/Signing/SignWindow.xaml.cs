using System.Windows;
using Lantevan.Lss.Logic;

namespace Lss.UI.Visualization.Signing
{
    /// <summary>
    /// Окно подтверждения подписания. Контекст данных - <see cref="SignWindowViewModel" />.
    /// </summary>
    public partial class SignWindow : Window, IOperationAccessor
    {
        public SignWindow()
        {
            InitializeComponent();
        }
    }
}
