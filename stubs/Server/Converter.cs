// Stand-in for the session server: the slide store and the conversion of uploaded files into slides.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace ServerStandIn
{
	/// <summary>
	/// Error is 0 or the FILE_UPLOADED code (1, 2 conversion failed; 3, 4 wrong url; 11 load error).
	/// </summary>
	public sealed record Converted(int Error, string Dir, string Name, int Count)
	{
		public static Converted Failed(int error)
		{
			return new Converted(error, "", "", 0);
		}
	}

	/// <summary>
	/// Presentations live under DATA/slides as A/B/SIZE/0_NNNN.jpg and are named on the wire
	/// "A\B\" (converted uploads: "pres\ID\"; the demo: "demoPPT\LANG\", blank slides made on demand).
	/// DATA/work holds uploads in progress and conversion scratch.
	/// </summary>
	public sealed class Store
	{
		public static readonly (string Name, int Width, int Height)[] SIZES =
		{
			("preview", 256, 192), ("small", 512, 384), ("medium", 1024, 768), ("large", 2048, 1536)
		};
		const int DEMO_SLIDES = 11;
		const string DEMO = "demoPPT";
		const string NAME_FILE = "name.txt";
		static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
		static readonly Regex s_slideFile = new Regex(@"^0_(\d{4})\.jpg$", RegexOptions.IgnoreCase);

		readonly string m_slides;
		readonly string m_work;

		public Store(string dataDir)
		{
			m_slides = Path.GetFullPath(Path.Combine(dataDir, "slides"));
			m_work = Path.GetFullPath(Path.Combine(dataDir, "work"));
			Directory.CreateDirectory(m_slides);
			Directory.CreateDirectory(m_work);
		}

		/// <summary>
		/// A wire path ('\' or '/' separated) as a file path under the slide store, or null when it
		/// names nothing or would leave the store.
		/// </summary>
		public string Resolve(string wirePath)
		{
			string[] parts = (wirePath ?? "").Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || parts.Any(p => p == "." || p == ".." || p.Contains(':') || p.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0))
				return null;
			string path = Path.GetFullPath(Path.Combine(m_slides, Path.Combine(parts)));
			return path.StartsWith(m_slides + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? path : null;
		}

		/// <summary>
		/// The bytes of a stored slide (a demo slide is made when first asked for), or null.
		/// </summary>
		public byte[] GetFile(string wirePath)
		{
			string path = Resolve(wirePath);
			if (path == null)
				return null;
			lock (this)
			{
				var size = DemoSlideSize(wirePath);
				if (!File.Exists(path) && size.Name != null)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(path));
					using (Image<Rgb24> blank = new Image<Rgb24>(size.Width, size.Height, Color.White.ToPixel<Rgb24>()))
						blank.SaveAsJpeg(path);
				}
			}
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}

		/// <summary>
		/// The size of "demoPPT\LANG\SIZE\0_NNNN.jpg" for NNNN 1..11, or default for any other path.
		/// </summary>
		static (string Name, int Width, int Height) DemoSlideSize(string wirePath)
		{
			string[] parts = wirePath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
			Match match = parts.Length == 4 && IsDemo(wirePath) ? s_slideFile.Match(parts[3]) : Match.Empty;
			if (!match.Success || int.Parse(match.Groups[1].Value) is < 1 or > DEMO_SLIDES)
				return default;
			return SIZES.FirstOrDefault(s => s.Name.Equals(parts[2], StringComparison.OrdinalIgnoreCase));
		}

		static bool IsDemo(string wirePath)
		{
			return wirePath.TrimStart('\\', '/').StartsWith(DEMO + "\\", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Display name and slide count of the presentation in dir "A\B\", or ("", 0) if unknown.
		/// </summary>
		public (string Name, int Count) Info(string dir)
		{
			if (IsDemo(dir))
				return ("Demo presentation", DEMO_SLIDES);
			string path = Resolve(dir);
			if (path == null || !File.Exists(Path.Combine(path, NAME_FILE)))
				return ("", 0);
			return (File.ReadAllText(Path.Combine(path, NAME_FILE)), Directory.GetFiles(Path.Combine(path, SIZES[0].Name), "0_*.jpg").Length);
		}

		/// <summary>
		/// A new scratch file name that keeps the extension of name (soffice goes by it).
		/// </summary>
		public string NewWorkFile(string name)
		{
			string extension = Regex.Replace(Path.GetExtension(name ?? ""), "[^A-Za-z0-9.]", "");
			return Path.Combine(m_work, Guid.NewGuid().ToString("N") + extension);
		}

		public async Task<Converted> FetchAndConvertAsync(string url, CancellationToken cancel)
		{
			if (!Uri.TryCreate((url ?? "").Trim(), UriKind.Absolute, out Uri uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
				return Converted.Failed(3);
			string name = Uri.UnescapeDataString(uri.Segments.Last()).Trim('/');
			string file = NewWorkFile(name);
			try
			{
				using (HttpResponseMessage response = await s_http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancel))
				{
					if (!response.IsSuccessStatusCode)
					{
						Log.Line("fetch " + uri + ": HTTP " + (int)response.StatusCode);
						return Converted.Failed(4);
					}
					using (FileStream stream = File.Create(file))
						await response.Content.CopyToAsync(stream, cancel);
				}
				return await ConvertAsync(file, name == "" ? uri.Host : name, cancel);
			}
			catch (Exception e) when (e is HttpRequestException || (e is TaskCanceledException && !cancel.IsCancellationRequested))
			{
				Log.Line("fetch " + uri + ": " + e.Message);
				return Converted.Failed(11);
			}
			finally
			{
				File.Delete(file);
			}
		}

		/// <summary>
		/// PDF: one slide per page through pdftoppm. JPEG/PNG: one slide. PPT/PPTX/ODP: to PDF through
		/// soffice where installed. Each slide is fitted into the four sizes on white.
		/// </summary>
		public async Task<Converted> ConvertAsync(string file, string fileName, CancellationToken cancel)
		{
			string kind = Kind(file, fileName);
			if (kind == null || (kind == "office" && !OnPath("soffice")))
				return Converted.Failed(1);
			string scratch = Path.Combine(m_work, Guid.NewGuid().ToString("N"));
			string id = Guid.NewGuid().ToString("N").Substring(0, 12);
			string folder = Path.Combine(m_slides, "pres", id);
			Directory.CreateDirectory(scratch);
			try
			{
				List<string> pages = new List<string> { file };
				if (kind != "image")
				{
					string pdf = file;
					if (kind == "office")
					{
						await RunAsync("soffice", cancel, "-env:UserInstallation=file://" + scratch + "/profile", "--headless", "--convert-to", "pdf", "--outdir", scratch, file);
						pdf = Path.Combine(scratch, Path.GetFileNameWithoutExtension(file) + ".pdf");
					}
					if (!File.Exists(pdf) || await RunAsync("pdftoppm", cancel, "-png", "-scale-to", "2048", pdf, Path.Combine(scratch, "page")) != 0)
						return Converted.Failed(2);
					pages = Directory.GetFiles(scratch, "page-*.png")
						.OrderBy(p => int.Parse(Path.GetFileNameWithoutExtension(p).Substring(5))).ToList();
				}
				if (pages.Count == 0 || pages.Count > 9999)
					return Converted.Failed(2);
				for (int i = 0; i < pages.Count; i++)
				{
					cancel.ThrowIfCancellationRequested();
					using (Image<Rgba32> page = Image.Load<Rgba32>(pages[i]))
					{
						page.Mutate(x => x.BackgroundColor(Color.White));
						foreach (var size in SIZES)
						{
							Directory.CreateDirectory(Path.Combine(folder, size.Name));
							using (Image<Rgba32> slide = page.Clone(x => x.Resize(new ResizeOptions
								{ Size = new Size(size.Width, size.Height), Mode = ResizeMode.Pad, PadColor = Color.White })))
								slide.SaveAsJpeg(Path.Combine(folder, size.Name, "0_" + (i + 1).ToString("D4") + ".jpg"));
						}
					}
				}
				string name = Path.GetFileNameWithoutExtension(fileName);
				File.WriteAllText(Path.Combine(folder, NAME_FILE), name);
				return new Converted(0, "pres\\" + id + "\\", name, pages.Count);
			}
			catch (Exception e) when (!(e is OperationCanceledException))
			{
				Log.Line("conversion of " + fileName + " failed: " + e.Message);
				return Converted.Failed(2);
			}
			finally
			{
				Directory.Delete(scratch, true);
				if (Directory.Exists(folder) && !File.Exists(Path.Combine(folder, NAME_FILE)))
					Directory.Delete(folder, true);
			}
		}

		/// <summary>
		/// "pdf" and "image" by their first bytes, "office" by the name's extension, else null.
		/// </summary>
		static string Kind(string file, string fileName)
		{
			byte[] head = new byte[4];
			using (FileStream stream = File.OpenRead(file))
				stream.ReadAtLeast(head, head.Length, false);
			if (head[0] == '%' && head[1] == 'P' && head[2] == 'D' && head[3] == 'F')
				return "pdf";
			if ((head[0] == 0xFF && head[1] == 0xD8) || (head[0] == 0x89 && head[1] == 'P' && head[2] == 'N' && head[3] == 'G'))
				return "image";
			string extension = Path.GetExtension(fileName ?? "").ToLowerInvariant();
			return extension == ".ppt" || extension == ".pptx" || extension == ".odp" ? "office" : null;
		}

		static bool OnPath(string program)
		{
			return (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator)
				.Any(dir => dir != "" && File.Exists(Path.Combine(dir, program)));
		}

		static async Task<int> RunAsync(string program, CancellationToken cancel, params string[] args)
		{
			ProcessStartInfo info = new ProcessStartInfo(program) { RedirectStandardOutput = true, RedirectStandardError = true };
			foreach (string arg in args)
				info.ArgumentList.Add(arg);
			using (Process process = Process.Start(info))
			{
				Task<string> output = process.StandardOutput.ReadToEndAsync();
				Task<string> errors = process.StandardError.ReadToEndAsync();
				try
				{
					await process.WaitForExitAsync(cancel);
				}
				catch (OperationCanceledException)
				{
					process.Kill(true);
					throw;
				}
				await output;
				if (process.ExitCode != 0)
					Log.Line(program + " exited with " + process.ExitCode + ": " + (await errors).Trim());
				return process.ExitCode;
			}
		}
	}
}
