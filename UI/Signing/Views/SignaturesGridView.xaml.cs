using System.Windows.Controls;

namespace Lss.UI.Visualization.Signing.Views
{
    /// <summary>
    /// Дерево подписей документа с соподписями и их действительностью. Контекст данных -
    /// <see cref="Lantevan.Lss.UI.Visualization.Signing.Views.SignaturesGridViewModel" />.
    /// </summary>
    public partial class SignaturesGridView : UserControl
    {
        public SignaturesGridView()
        {
            InitializeComponent();
        }
    }
}
