using System.Windows;
using Lantevan.Lss.Logic;

namespace Lss.UI.Visualization.Certificates
{
    /// <summary>
    /// Окно выбора сертификата. Контекст данных - <see cref="SelectCertificateWindowViewModel" />.
    /// </summary>
    public partial class SelectCertificateWindow : Window, IOperationAccessor
    {
        public SelectCertificateWindow()
        {
            InitializeComponent();
        }
    }
}
