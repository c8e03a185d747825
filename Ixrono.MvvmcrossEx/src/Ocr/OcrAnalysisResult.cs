using System.Collections.Generic;

namespace Ixrono.Plugin.Ocr.Shared
{
    /// <summary>
    /// The fields the server read from a picture, such as a business card.
    /// </summary>
    public class OcrAnalysisResult
    {
        public List<OcrAnalysisField> Fields { get; set; }
    }

    public class OcrAnalysisField
    {
        public string BestMatchingType { get; set; }
        public string TextValue { get; set; }
    }
}
