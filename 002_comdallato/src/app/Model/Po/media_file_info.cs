/*
 * Describes a stored media file: its URL, size, name, extension, last update time and expiry time.
 */
using System;
namespace com.dallato.app.Model.Po
{
    public class media_file_info
    {
        public long Id { get; set; }
        public string Url { get; set; }
        public DateTime UpdateTime { get; set; }
        public DateTime ExpiredTime { get; set; }
        public long Size { get; set; }
        public string Filename { get; set; }
        public string Ext { get; set; }
    }
}
