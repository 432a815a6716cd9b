using System;
using System.Collections.Generic;

namespace MelneTix.Core.Home.Dto
{
    /// <summary>
    /// Verdict on a face video. Thumbnail is a base64 JPEG and may be empty.
    /// </summary>
    public class VideoResultDto
    {
        public bool IsValid { get; set; }
        public bool IsAlreadyPresent { get; set; }
        public string Reason { get; set; }
        public string Thumbnail { get; set; }
        public List<int> FrameNumbers { get; set; }
        public Guid VideoId { get; set; }
    }
}
