using System.Windows.Controls;

namespace Lss.UI.Visualization.Documents.Views
{
    /// <summary>
    /// Сведения о документе и кнопка его просмотра. Контекст данных - <see cref="DocumentInfoViewModel" />.
    /// </summary>
    public partial class DocumentInfoView : UserControl
    {
        public DocumentInfoView()
        {
            InitializeComponent();
        }
    }
}
