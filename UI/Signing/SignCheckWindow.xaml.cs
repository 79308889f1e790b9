using System.Windows;
using Lantevan.Lss.Logic;

namespace Lss.UI.Visualization.Signing
{
    /// <summary>
    /// Окно результатов проверки подписи. Контекст данных - <see cref="SignCheckWindowViewModel" />.
    /// </summary>
    public partial class SignCheckWindow : Window, IOperationAccessor
    {
        public SignCheckWindow()
        {
            InitializeComponent();
        }
    }
}
