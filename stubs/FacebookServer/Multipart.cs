// Stand-in of the Facebook Graph API and the Amazon S3 bucket: the multipart/form-data reader for the uploads the app sends.
using System;
using System.Collections.Generic;
using System.Text;

namespace FacebookServer
{
	public class Multipart
	{
		public string Name;
		public string FileName;
		public byte[] Data;

		/// <summary>
		/// Reads the parts between boundaries; a body may end without the closing "--" and a file part may have no name.
		/// </summary>
		public static List<Multipart> Parse(byte[] body, string contentType)
		{
			var parts = new List<Multipart>();
			int boundaryAt = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (boundaryAt < 0)
			{
				return parts;
			}

			byte[] delimiter = Encoding.ASCII.GetBytes("--" + contentType.Substring(boundaryAt + 9).Trim('"'));
			byte[] nextDelimiter = Encoding.ASCII.GetBytes("\r\n--" + contentType.Substring(boundaryAt + 9).Trim('"'));
			int position = IndexOf(body, delimiter, 0);
			while (position >= 0)
			{
				int start = position + delimiter.Length;
				if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-')
				{
					break;
				}
				if (start + 1 < body.Length && body[start] == '\r' && body[start + 1] == '\n')
				{
					start += 2;
				}

				int next = IndexOf(body, nextDelimiter, start);
				int end = next < 0 ? body.Length : next;
				int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
				if (headerEnd < 0 || headerEnd > end)
				{
					break;
				}

				string headers = Encoding.UTF8.GetString(body, start, headerEnd - start);
				var part = new Multipart { Name = Attribute(headers, "name"), FileName = Attribute(headers, "filename") };
				part.Data = new byte[end - headerEnd - 4];
				Array.Copy(body, headerEnd + 4, part.Data, 0, part.Data.Length);
				parts.Add(part);
				position = next < 0 ? -1 : next + 2;
			}
			return parts;
		}

		public static string Value(List<Multipart> parts, string name)
		{
			var part = parts.Find(p => p.Name == name && p.FileName == null);
			return part == null ? null : Encoding.UTF8.GetString(part.Data);
		}

		public static Multipart File(List<Multipart> parts)
		{
			return parts.Find(p => p.FileName != null) ?? new Multipart { Data = new byte[0] };
		}

		private static string Attribute(string headers, string name)
		{
			string marker = " " + name + "=\"";
			int at = headers.IndexOf(marker, StringComparison.OrdinalIgnoreCase);
			if (at < 0)
			{
				return null;
			}
			at += marker.Length;
			return headers.Substring(at, headers.IndexOf('"', at) - at);
		}

		private static int IndexOf(byte[] data, byte[] pattern, int from)
		{
			for (int i = from; i <= data.Length - pattern.Length; i++)
			{
				int j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j])
				{
					j++;
				}
				if (j == pattern.Length)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
