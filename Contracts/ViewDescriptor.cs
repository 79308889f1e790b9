using System.Runtime.Serialization;

namespace Lantevan.Lss.Contracts
{
    /// <summary>
    /// Описание того, как показать документ пользователю.
    /// </summary>
    [DataContract]
    public class ViewDescriptor
    {
        /// <summary>
        /// Расширение файла, в виде которого документ открывается для просмотра.
        /// </summary>
        [DataMember]
        public string FileExtension { get; set; }
    }
}
