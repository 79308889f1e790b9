using System.Windows;
using Lantevan.Lss.Logic;

namespace Lss.UI.Visualization.RequestSourceAuthorization
{
    /// <summary>
    /// Окно авторизации сайта, приславшего запрос. Контекст данных -
    /// <see cref="SourceAuthorizationWindowViewModel" />.
    /// </summary>
    public partial class SourceAuthorizationWindow : Window, IOperationAccessor
    {
        public SourceAuthorizationWindow()
        {
            InitializeComponent();
        }
    }
}
