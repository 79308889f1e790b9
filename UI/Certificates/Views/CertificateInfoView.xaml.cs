using System.Windows.Controls;

namespace Lss.UI.Visualization.Certificates.Views
{
    /// <summary>
    /// Сведения о сертификате и его действительности. Контекст данных - <see cref="CertificateInfoViewModel" />.
    /// </summary>
    public partial class CertificateInfoView : UserControl
    {
        public CertificateInfoView()
        {
            InitializeComponent();
        }
    }
}
