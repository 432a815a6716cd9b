using System;
using System.Collections.Generic;

namespace MelneTix.Core.Home.Dto
{
    /// <summary>
    /// A validated face video. FrameNumbers and TempId come from the VideoResultDto of
    /// "User.ValidateProfile" (FrameNumbers and VideoId).
    /// </summary>
    public class VideoDto
    {
        public byte[] Bytes { get; set; }
        public string FileName { get; set; }
        public string Extension { get; set; }
        public string LocalFilePath { get; set; }
        public List<int> FrameNumbers { get; set; }
        public Guid TempId { get; set; }
    }
}
