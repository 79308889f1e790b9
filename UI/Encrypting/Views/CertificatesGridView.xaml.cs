using System.Windows.Controls;

namespace Lss.UI.Visualization.Encrypting.Views
{
    /// <summary>
    /// Список сертификатов получателей. Контекст данных - <see cref="CertificatesGridViewModel" />.
    /// </summary>
    public partial class CertificatesGridView : UserControl
    {
        public CertificatesGridView()
        {
            InitializeComponent();
        }
    }
}
