namespace Syncfusion.DocIO { class X1 {} }
namespace Syncfusion.DocIO.DLS { class X2 {} public class WordDocument {} public interface IWParagraphStyle {} }
namespace Syncfusion.Pdf.Graphics { class X3 {} }
namespace Syncfusion.Pdf.Grid { class X4 {} }
