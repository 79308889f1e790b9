using System.Windows;
using Lantevan.Lss.Logic;

namespace Lss.UI.Visualization.Encrypting
{
    /// <summary>
    /// Окно подтверждения расшифрования. Контекст данных - <see cref="DecryptWindowViewModel" />.
    /// </summary>
    public partial class DecryptWindow : Window, IOperationAccessor
    {
        public DecryptWindow()
        {
            InitializeComponent();
        }
    }
}
