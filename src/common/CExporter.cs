using System;
using System.IO;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Assets.common
{
	/// <summary>
	/// Writes the quiz results grid (rows of cells, as CSender reads it from the TSV file) under a
	/// title line "header + presentation name": as a PDF table or as a plain-text table.
	/// </summary>
	public class CExporter
	{
		private const double PAGE_MARGIN = 40;
		private const double CELL_PADDING = 4;
		private const double TITLE_FONT_SIZE = 14;
		private const double TABLE_FONT_SIZE = 10;
		private const string PDF_EXTENSION = ".pdf";

		private static CExporter m_instance;
		private static readonly object m_lock = new object();

		public static CExporter Instance
		{
			get
			{
				lock (m_lock)
				{
					if (m_instance == null)
					{
						m_instance = new CExporter();
					}
					return m_instance;
				}
			}
		}

		private CExporter()
		{
			// PDFsharp finds no fonts by itself off Windows: it is given one font of the machine, or
			// its own failsafe font where the machine has none.
			if (GlobalFontSettings.FontResolver == null)
			{
				string fontFile = MachineFontResolver.FindFontFile();
				GlobalFontSettings.FontResolver = fontFile != null
					? (IFontResolver)new MachineFontResolver(fontFile)
					: new PdfSharp.Snippets.Font.FailsafeFontResolver();
			}
		}

		/// <summary>
		/// Writes aFolder/aPdfFileName.pdf and returns its path once it is written.
		/// </summary>
		public string CreatePDFFile(string aPdfFileName, string aHeader, string aPresentationName, string[,] aData, string aFolder)
		{
			string path = Path.Combine(aFolder, aPdfFileName + PDF_EXTENSION);
			int rows = aData.GetLength(0);
			int columns = aData.GetLength(1);

			PdfDocument document = new PdfDocument();
			document.Info.Title = aHeader + aPresentationName;
			XFont titleFont = new XFont(MachineFontResolver.FAMILY, TITLE_FONT_SIZE);
			XFont font = new XFont(MachineFontResolver.FAMILY, TABLE_FONT_SIZE);
			XPen pen = new XPen(XColors.Black, 0.5);

			PdfPage page = document.AddPage();
			XGraphics gfx = XGraphics.FromPdfPage(page);
			double tableWidth = page.Width.Point - 2 * PAGE_MARGIN;

			// Each column is as wide as its widest cell; a table wider than the page is shrunk to it.
			double[] widths = new double[columns];
			double totalWidth = 0;
			for (int j = 0; j < columns; j++)
			{
				for (int i = 0; i < rows; i++)
				{
					widths[j] = Math.Max(widths[j], gfx.MeasureString(aData[i, j] ?? string.Empty, font).Width + 2 * CELL_PADDING);
				}
				totalWidth += widths[j];
			}
			if (totalWidth > tableWidth)
			{
				for (int j = 0; j < columns; j++)
				{
					widths[j] *= tableWidth / totalWidth;
				}
			}

			double y = PAGE_MARGIN;
			gfx.DrawString(aHeader + aPresentationName, titleFont, XBrushes.Black,
				new XRect(PAGE_MARGIN, y, tableWidth, titleFont.GetHeight()), XStringFormats.TopLeft);
			y += titleFont.GetHeight() * 2;

			double rowHeight = font.GetHeight() + 2 * CELL_PADDING;
			for (int i = 0; i < rows; i++)
			{
				if (y + rowHeight > page.Height.Point - PAGE_MARGIN)
				{
					gfx.Dispose();
					page = document.AddPage();
					gfx = XGraphics.FromPdfPage(page);
					y = PAGE_MARGIN;
				}
				double x = PAGE_MARGIN;
				for (int j = 0; j < columns; j++)
				{
					XRect cell = new XRect(x, y, widths[j], rowHeight);
					gfx.DrawRectangle(pen, cell);
					gfx.DrawString(aData[i, j] ?? string.Empty, font, XBrushes.Black,
						new XRect(x + CELL_PADDING, y, widths[j] - 2 * CELL_PADDING, rowHeight), XStringFormats.CenterLeft);
					x += widths[j];
				}
				y += rowHeight;
			}
			gfx.Dispose();

			document.Save(path);
			return path;
		}

		/// <summary>
		/// The title line, an empty line, then one line per row with each column padded to its
		/// widest cell.
		/// </summary>
		public string CreateTXTTable(string aHeader, string aPresentationName, string[,] aData)
		{
			int rows = aData.GetLength(0);
			int columns = aData.GetLength(1);
			int[] widths = new int[columns];
			for (int i = 0; i < rows; i++)
			{
				for (int j = 0; j < columns; j++)
				{
					widths[j] = Math.Max(widths[j], (aData[i, j] ?? string.Empty).Length);
				}
			}

			StringBuilder text = new StringBuilder();
			text.Append(aHeader).Append(aPresentationName).Append("\r\n\r\n");
			for (int i = 0; i < rows; i++)
			{
				for (int j = 0; j < columns; j++)
				{
					string cell = aData[i, j] ?? string.Empty;
					text.Append(j < columns - 1 ? cell.PadRight(widths[j] + 2) : cell);
				}
				text.Append("\r\n");
			}
			return text.ToString();
		}

		/// <summary>
		/// Gives every typeface PDFsharp asks for as the one font file it was made with; bold and
		/// italic are simulated.
		/// </summary>
		private class MachineFontResolver : IFontResolver
		{
			public const string FAMILY = "DejaVu Sans";
			private const string FACE = "MachineFont";
			private static readonly string[] FONT_FOLDERS = { "/usr/share/fonts", "/usr/local/share/fonts" };
			private const string FONT_FILE = "DejaVuSans.ttf";

			private readonly string m_fontFile;

			public MachineFontResolver(string aFontFile)
			{
				m_fontFile = aFontFile;
			}

			public static string FindFontFile()
			{
				foreach (string folder in FONT_FOLDERS)
				{
					if (Directory.Exists(folder))
					{
						string[] files = Directory.GetFiles(folder, FONT_FILE, SearchOption.AllDirectories);
						if (files.Length > 0)
						{
							return files[0];
						}
					}
				}
				return null;
			}

			public FontResolverInfo ResolveTypeface(string aFamilyName, bool aBold, bool anItalic)
			{
				return new FontResolverInfo(FACE, aBold, anItalic);
			}

			public byte[] GetFont(string aFaceName)
			{
				return File.ReadAllBytes(m_fontFile);
			}
		}
	}
}
