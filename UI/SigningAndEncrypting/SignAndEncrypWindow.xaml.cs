using System.Windows;
using Lantevan.Lss.Logic;

namespace Lss.UI.Visualization.SigningAndEncrypting
{
    /// <summary>
    /// Окно подтверждения подписания и шифрования. Контекст данных - <see cref="SignAndEncrypWindowViewModel" />.
    /// </summary>
    public partial class SignAndEncrypWindow : Window, IOperationAccessor
    {
        public SignAndEncrypWindow()
        {
            InitializeComponent();
        }
    }
}
