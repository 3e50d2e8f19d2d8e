/*
 * Reads a music file's tags and play time once, in the constructor. ReadTags opens the file,
 * parses an ID3v2 tag at the start if there is one, then an ID3v1 block in the last 128 bytes that
 * only fills fields still empty, then scans for the first MPEG audio frame after the ID3v2 tag.
 * ReadId3v2 and ReadAudio work on byte arrays that ReadAt fetches, and SynchSafe, BigEndian and
 * RemoveUnsynchronisation decode the tag's integers and escaping. A positive TLEN value overrides
 * the time computed from the frames, but Track is set only when a frame was found.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using prinoDor.Utility;

namespace prinoDor.Entities
{
    /// <summary>
    /// A music file with what its own tags say: Artist, Album and Genre from the ID3v2 tag (v2.2 to
    /// v2.4, falling back to ID3v1), Track = the play time "mm:ss" (TLEN, else from the MPEG audio
    /// frames). CorrectFormatMp3 tells whether MPEG audio frames were found. The constructor never
    /// throws (an unreadable file or a folder just has empty fields); icons and Track are never null.
    /// </summary>
    public class MusicFileInfoObject : FileInfoObj
    {
        /// <summary>
        /// Tag fields start empty so the ID3v1 pass can tell which ones ID3v2 did not fill.
        /// </summary>
        public string Artist = string.Empty;
        public string Album = string.Empty;
        public string Genre = string.Empty;
        /// <summary>
        /// Holds the play time as "mm:ss", not a track number, and stays empty unless an audio
        /// frame was found.
        /// </summary>
        public string Track = string.Empty;
        public string ExtensionName;
        /// <summary>
        /// Set by ReadAudio at the first valid frame header within 64 KB after the ID3v2 tag.
        /// </summary>
        public bool CorrectFormatMp3;

        private Image _smallIcon, _middleIcon;

        public Image SmallIcon
        {
            // Fetched on first read and cached in the field, so each object asks for each size at
            // most once.
            get { return _smallIcon ?? (_smallIcon = SystemIconsImageList.GetIconImage(FullName, 16)); }
        }

        public Image MiddleIcon
        {
            get { return _middleIcon ?? (_middleIcon = SystemIconsImageList.GetIconImage(FullName, 32)); }
        }

        /// <summary>
        /// Indexed by the ID3v1 genre byte and by numeric ID3v2 genres; it has 80 names, so a
        /// larger number gives no genre.
        /// </summary>
        private static readonly string[] Genres = {
            "Blues", "Classic Rock", "Country", "Dance", "Disco", "Funk", "Grunge", "Hip-Hop", "Jazz", "Metal",
            "New Age", "Oldies", "Other", "Pop", "R&B", "Rap", "Reggae", "Rock", "Techno", "Industrial",
            "Alternative", "Ska", "Death Metal", "Pranks", "Soundtrack", "Euro-Techno", "Ambient", "Trip-Hop", "Vocal", "Jazz+Funk",
            "Fusion", "Trance", "Classical", "Instrumental", "Acid", "House", "Game", "Sound Clip", "Gospel", "Noise",
            "AlternRock", "Bass", "Soul", "Punk", "Space", "Meditative", "Instrumental Pop", "Instrumental Rock", "Ethnic", "Gothic",
            "Darkwave", "Techno-Industrial", "Electronic", "Pop-Folk", "Eurodance", "Dream", "Southern Rock", "Comedy", "Cult", "Gangsta",
            "Top 40", "Christian Rap", "Pop/Funk", "Jungle", "Native American", "Cabaret", "New Wave", "Psychadelic", "Rave", "Showtunes",
            "Trailer", "Lo-Fi", "Tribal", "Acid Punk", "Acid Jazz", "Polka", "Retro", "Musical", "Rock & Roll", "Hard Rock" };

        public MusicFileInfoObject(FileSystemInfo info)
        {
            Name = info.Name;
            FullName = info.FullName;
            ExtensionName = info.Extension;
            // A folder fails File.Exists, so it keeps only its names and the tag fields stay
            // empty.
            if (!File.Exists(FullName))
                return;
            try
            {
                ReadTags();
            }
            catch (Exception)
            {
                // unreadable or damaged: keep what was read
            }
        }

        private void ReadTags()
        {
            // Sharing ReadWrite and Delete lets this read open a file that something else has open
            // for writing or deleting.
            using (FileStream fs = new FileStream(FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                long audioStart = 0;
                string length = null;
                // ReadAt returns fewer bytes for a short file, so the length is checked before the
                // "ID3" bytes.
                byte[] header = ReadAt(fs, 0, 10);
                if (header.Length == 10 && header[0] == 'I' && header[1] == 'D' && header[2] == '3')
                {
                    int tagSize = SynchSafe(header, 6);
                    // The size excludes the 10-byte header and a footer (flag 0x10); for example,
                    // size bytes 00 00 02 01 give 257, so audio starts at 267, or 277 with a
                    // footer.
                    audioStart = 10 + tagSize + ((header[5] & 0x10) != 0 ? 10 : 0);
                    // Capping the body at 16 MB (16 << 20) keeps a damaged size from forcing a
                    // huge buffer.
                    length = ReadId3v2(header[3], header[5], ReadAt(fs, 10, Math.Min(tagSize, 16 << 20)));
                }

                bool hasId3v1 = false;
                // ID3v1 is looked for only past the ID3v2 tag, so the two cannot overlap in a tiny
                // file.
                if (fs.Length >= 128 + audioStart)
                {
                    byte[] v1 = ReadAt(fs, fs.Length - 128, 128);
                    if (v1[0] == 'T' && v1[1] == 'A' && v1[2] == 'G')
                    {
                        hasId3v1 = true;
                        Encoding latin1 = Encoding.GetEncoding(28591);
                        // ID3v1 fields are fixed 30-byte Latin-1 slots padded with NUL or spaces;
                        // they fill only what ID3v2 left empty, so ID3v2 wins.
                        if (Artist.Length == 0) Artist = latin1.GetString(v1, 33, 30).TrimEnd('\0', ' ');
                        if (Album.Length == 0) Album = latin1.GetString(v1, 63, 30).TrimEnd('\0', ' ');
                        if (Genre.Length == 0 && v1[127] < Genres.Length) Genre = Genres[v1[127]];
                    }
                }

                // The trailing ID3v1 block is left out of the audio length so constant-bit-rate
                // timing does not count tag bytes.
                double seconds = ReadAudio(fs, audioStart, fs.Length - audioStart - (hasId3v1 ? 128 : 0));
                long ms;
                // TLEN is in milliseconds: 261200 gives 261.2 s.
                if (length != null && long.TryParse(length, out ms) && ms > 0)
                    seconds = ms / 1000.0;
                if (CorrectFormatMp3)
                {
                    // Rounding to whole seconds turns 261.2 into 261, which prints as "04:21".
                    int total = (int)Math.Round(seconds);
                    Track = string.Format("{0:00}:{1:00}", total / 60, total % 60);
                }
            }
        }

        /// <summary>Reads the text frames of an ID3v2 tag body; returns the TLEN value (ms) if any.</summary>
        private string ReadId3v2(int version, int flags, byte[] tag)
        {
            // In v2.2 and v2.3 this flag covers the whole tag; in v2.4 each frame has its own
            // flag, handled below.
            if ((flags & 0x80) != 0 && version < 4)
                tag = RemoveUnsynchronisation(tag);
            int pos = 0;
            if ((flags & 0x40) != 0)
                pos = version >= 4 ? SynchSafe(tag, 0) : 4 + BigEndian(tag, 0, 4);
            int idLength = version == 2 ? 3 : 4, headerLength = version == 2 ? 6 : 10;
            string length = null;
            // Stops at padding (a zero where a frame ID would start) or when no whole frame header
            // fits.
            while (pos + headerLength <= tag.Length && tag[pos] != 0)
            {
                string id = Encoding.ASCII.GetString(tag, pos, idLength);
                // Frame sizes are 3 bytes in v2.2, synchsafe in v2.4 and plain 32-bit in v2.3.
                int size = version == 2 ? BigEndian(tag, pos + 3, 3) : version >= 4 ? SynchSafe(tag, pos + 4) : BigEndian(tag, pos + 4, 4);
                int start = pos + headerLength;
                // An empty or overrunning frame ends the loop, and values read before it are kept.
                if (size <= 0 || start + size > tag.Length)
                    break;
                byte[] body = new byte[size];
                Array.Copy(tag, start, body, 0, size);
                // The v2.4 frame format flags are 0x02 for an unsynchronised frame and 0x01 for a
                // 4-byte data length prefix.
                if (version >= 4 && (tag[pos + 9] & 0x02) != 0)
                    body = RemoveUnsynchronisation(body);
                if (version >= 4 && (tag[pos + 9] & 0x01) != 0 && body.Length > 4)
                {
                    byte[] data = new byte[body.Length - 4];    // skip the data length indicator
                    Array.Copy(body, 4, data, 0, data.Length);
                    body = data;
                }
                switch (id)
                {
                    case "TPE1": case "TP1": Artist = Text(body); break;
                    case "TALB": case "TAL": Album = Text(body); break;
                    case "TCON": case "TCO": Genre = GenreName(Text(body)); break;
                    case "TLEN": case "TLE": length = Text(body); break;
                }
                // Frames with other IDs are skipped, and a repeated ID overwrites the earlier
                // value.
                pos = start + size;
            }
            return length;
        }

        /// <summary>Finds the first MPEG audio frame; returns the play time in seconds (Xing/VBRI frame count, else constant bit rate).</summary>
        private double ReadAudio(FileStream fs, long audioStart, long audioBytes)
        {
            // Only the first 64 KB are scanned; if no frame is found there, the result is 0 and
            // CorrectFormatMp3 stays false.
            byte[] buf = ReadAt(fs, audioStart, 64 * 1024);
            for (int i = 0; i + 4 <= buf.Length; i++)
            {
                if (buf[i] != 0xFF || (buf[i + 1] & 0xE0) != 0xE0)
                    continue;
                int version = (buf[i + 1] >> 3) & 3, layer = (buf[i + 1] >> 1) & 3;
                int bitrateIndex = buf[i + 2] >> 4, rateIndex = (buf[i + 2] >> 2) & 3;
                // This rejects a reserved version, reserved layer, free or invalid bitrate and
                // reserved sample rate, then keeps scanning, so a stray sync pattern in other data
                // is passed over.
                if (version == 1 || layer == 0 || bitrateIndex == 0 || bitrateIndex == 15 || rateIndex == 3)
                    continue;
                CorrectFormatMp3 = true;
                bool mpeg1 = version == 3, mono = (buf[i + 3] >> 6) == 3;
                // Version 3 is MPEG-1, 2 is MPEG-2 (half rate) and 0 is MPEG-2.5 (quarter rate);
                // for example, rate index 0 in MPEG-2 gives 22050 Hz.
                int sampleRate = new[] { 44100, 48000, 32000 }[rateIndex] / (mpeg1 ? 1 : version == 2 ? 2 : 4);
                int samples = layer == 3 ? 384 : (layer == 2 || mpeg1) ? 1152 : 576;
                int kbps = Bitrate(mpeg1, layer, bitrateIndex);

                // A Xing or Info header follows the side information, whose length depends on
                // version and mono, and a VBRI header sits 32 bytes after the frame header.
                int xing = i + 4 + (mpeg1 ? (mono ? 17 : 32) : (mono ? 9 : 17));
                long frames = 0;
                if (xing + 12 <= buf.Length && (Encoding.ASCII.GetString(buf, xing, 4) == "Xing" || Encoding.ASCII.GetString(buf, xing, 4) == "Info")
                    && (buf[xing + 7] & 1) != 0)
                    frames = (uint)BigEndian(buf, xing + 8, 4);
                else if (i + 4 + 32 + 18 <= buf.Length && Encoding.ASCII.GetString(buf, i + 36, 4) == "VBRI")
                    frames = (uint)BigEndian(buf, i + 36 + 14, 4);
                // With a frame count, the time is 10000 frames × 1152 samples / 44100 Hz ≈ 261.2
                // s.
                if (frames > 0)
                    return (double)frames * samples / sampleRate;
                // Otherwise a constant bit rate is assumed from this frame on: 4,000,000 bytes × 8
                // / 128000 = 250 s.
                return (audioBytes - i) * 8.0 / (kbps * 1000.0);
            }
            return 0;
        }

        private static int Bitrate(bool mpeg1, int layer, int index)
        {
            int[] table;
            if (mpeg1)
                table = layer == 3 ? new[] { 32, 64, 96, 128, 160, 192, 224, 256, 288, 320, 352, 384, 416, 448 }
                      : layer == 2 ? new[] { 32, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 384 }
                      : new[] { 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
            else
                table = layer == 3 ? new[] { 32, 48, 56, 64, 80, 96, 112, 128, 144, 160, 176, 192, 224, 256 }
                      : new[] { 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 };
            // The caller rejects indexes 0 and 15, so index - 1 stays within the 14 entries.
            return table[index - 1];
        }

        /// <summary>"(17)", "17" → "Rock"; "(17)Rock Music" → "Rock Music"; other text as it is.</summary>
        private static string GenreName(string text)
        {
            string number = text;
            if (text.StartsWith("(") && text.IndexOf(')') > 0)
            {
                string rest = text.Substring(text.IndexOf(')') + 1);
                if (rest.Length > 0)
                    return rest;
                // For "()" the number is empty, TryParse fails and the text comes back unchanged.
                number = text.Substring(1, text.IndexOf(')') - 1);
            }
            int index;
            if (int.TryParse(number, out index))
                return index >= 0 && index < Genres.Length ? Genres[index] : string.Empty;
            return text;
        }

        /// <summary>An ID3v2 text frame: encoding byte, then the text (first value only).</summary>
        private static string Text(byte[] body)
        {
            if (body.Length < 2)
                return string.Empty;
            Encoding encoding;
            switch (body[0])
            {
                case 1: encoding = Encoding.Unicode; break;              // UTF-16 with BOM
                case 2: encoding = Encoding.BigEndianUnicode; break;
                case 3: encoding = Encoding.UTF8; break;
                default: encoding = Encoding.GetEncoding(28591); break;  // ISO-8859-1
            }
            int start = 1;
            // With encoding 1 the BOM decides the byte order: FE FF switches to big-endian, FF FE
            // keeps little-endian, and either way the BOM is skipped.
            if (body[0] == 1 && body.Length >= 3 && body[1] == 0xFE && body[2] == 0xFF)
            {
                encoding = Encoding.BigEndianUnicode;
                start = 3;
            }
            else if (body[0] == 1 && body.Length >= 3 && body[1] == 0xFF && body[2] == 0xFE)
            {
                start = 3;
            }
            string text = encoding.GetString(body, start, body.Length - start);
            // Cutting at the first NUL keeps only the first of several values.
            int end = text.IndexOf('\0');
            return (end >= 0 ? text.Substring(0, end) : text).Trim();
        }

        private static byte[] RemoveUnsynchronisation(byte[] data)
        {
            MemoryStream result = new MemoryStream(data.Length);
            for (int i = 0; i < data.Length; i++)
            {
                result.WriteByte(data[i]);
                // The 00 after each FF is dropped: FF 00 E0 becomes FF E0.
                if (data[i] == 0xFF && i + 1 < data.Length && data[i + 1] == 0)
                    i++;
            }
            return result.ToArray();
        }

        private static int SynchSafe(byte[] b, int offset)
        {
            // Each byte carries 7 bits: 00 00 02 01 gives 2 × 128 + 1 = 257.
            return (b[offset] & 0x7F) << 21 | (b[offset + 1] & 0x7F) << 14 | (b[offset + 2] & 0x7F) << 7 | (b[offset + 3] & 0x7F);
        }

        private static int BigEndian(byte[] b, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
                value = (value << 8) | b[offset + i];
            return value;
        }

        private static byte[] ReadAt(FileStream fs, long position, int count)
        {
            // A position at or past the end gives an empty array instead of a failed read.
            if (position >= fs.Length)
                return new byte[0];
            fs.Position = position;
            byte[] buf = new byte[Math.Min(count, fs.Length - position)];
            int read = 0, n;
            // Read may return fewer bytes than asked, so it loops until the buffer is full or the
            // stream ends.
            while (read < buf.Length && (n = fs.Read(buf, read, buf.Length - read)) > 0)
                read += n;
            return buf;
        }
    }
}
