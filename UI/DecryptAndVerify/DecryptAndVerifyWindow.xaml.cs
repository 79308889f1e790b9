using System.Windows;
using Lantevan.Lss.Logic;

namespace Lss.UI.Visualization.DecryptAndVerify
{
    /// <summary>
    /// Окно подтверждения расшифрования и проверки подписи. Контекст данных -
    /// <see cref="DecryptAndVerifyWindowViewModel" />.
    /// </summary>
    public partial class DecryptAndVerifyWindow : Window, IOperationAccessor
    {
        public DecryptAndVerifyWindow()
        {
            InitializeComponent();
        }
    }
}
