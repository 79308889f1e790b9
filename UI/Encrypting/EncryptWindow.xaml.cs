using System.Windows;
using Lantevan.Lss.Logic;

namespace Lss.UI.Visualization.Encrypting
{
    /// <summary>
    /// Окно подтверждения шифрования. Контекст данных - <see cref="EncryptWindowViewModel" />.
    /// </summary>
    public partial class EncryptWindow : Window, IOperationAccessor
    {
        public EncryptWindow()
        {
            InitializeComponent();
        }
    }
}
