/*
 * Drives the editor form through its own controls and checks what it shows, stores and exports.
 * Each test opens a form, sets numeric, combo and check boxes, clicks buttons or raises clicks on
 * PictureBoxes, then compares cell colours and sizes, control counts, label text, clipboard text
 * or file bytes. Helpers tell pixel cells from ink samples by Tag text. Load and Save run inside
 * Answer, whose timer fills in or closes each modal window while the operation waits, and their
 * files go to a temporary folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ImgEditSprUtilCPC
{
	public class ImgEditTests
	{
		// Hardware colours of the starting inks 0, 1 and 3, and of hardware inks 0 and 26
		static readonly int Blue = Color.FromArgb(0, 0, 127).ToArgb();
		static readonly int Yellow = Color.FromArgb(255, 255, 0).ToArgb();
		static readonly int Red = Color.FromArgb(255, 0, 0).ToArgb();
		static readonly int Black = Color.FromArgb(0, 0, 0).ToArgb();
		static readonly int White = Color.FromArgb(255, 255, 255).ToArgb();

		// The form as Program.Main creates it, shown so that its Load event builds the inks and pixels
		static ImgEdit Open()
		{
			ImgEdit form = new ImgEdit();
			form.Show();
			return form;
		}

		static T Get<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls[name];
		}

		static IEnumerable<PictureBox> Cells(Form form)
		{
			// Pixel cells are the PictureBoxes tagged "x,y"; ink samples carry a bare ink number,
			// so the comma tells them apart.
			return form.Controls.OfType<PictureBox>().Where(c => c.Tag.ToString().Contains(","));
		}

		static List<NumericUpDown> InkRows(Form form)
		{
			// The mode, size and zoom boxes have no Tag, so only ink rows remain, in the form's
			// control order; each Tag is the ink index and each Value its hardware ink.
			return form.Controls.OfType<NumericUpDown>().Where(c => c.Tag != null).ToList();
		}

		static PictureBox Cell(Form form, int x, int y)
		{
			return Cells(form).Single(c => c.Tag.ToString() == x + "," + y);
		}

		static PictureBox Sample(Form form, int ink)
		{
			return form.Controls.OfType<PictureBox>().Single(c => c.Tag.ToString() == ink.ToString());
		}

		static int Colour(Form form, int x, int y)
		{
			return Cell(form, x, y).BackColor.ToArgb();
		}

		// The cells not showing the starting ink 0, as "x,y" in row order
		static string Painted(Form form)
		{
			return string.Join(" ", Cells(form).Where(c => c.BackColor.ToArgb() != Blue).Select(c => c.Tag));
		}

		// A mouse click, as the user's button raises it on a PictureBox
		static void Press(Control control, MouseButtons button = MouseButtons.Left)
		{
			const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
			// PictureBox has no PerformClick, so the protected OnClick and OnMouseClick are
			// invoked by reflection, Click before MouseClick as a real click raises them; the
			// arguments give the button, one click and position 1,1.
			typeof(Control).GetMethod("OnClick", flags).Invoke(control, new object[] { EventArgs.Empty });
			typeof(Control).GetMethod("OnMouseClick", flags).Invoke(control, new object[] { new MouseEventArgs(button, 1, 1, 1, 0) });
		}

		static void Do(Form form, string operation)
		{
			Get<ComboBox>(form, "cmbOperation").SelectedItem = operation;
			Get<Button>(form, "bntDo").PerformClick();
		}

		// Runs press and answers each modal window it opens: a file dialog gets path in its file
		// name box, a message box is read. Both are closed with their accept button, again at the
		// next tick while they stay open. Returns the messages read.
		static List<string> Answer(Action press, string path = null)
		{
			List<string> messages = new List<string>();
			List<Form> read = new List<Form>();
			// A Windows Forms timer ticks on the UI thread, so its ticks still arrive while press
			// is blocked in a modal window's own message loop.
			Timer timer = new Timer { Interval = 200 };
			timer.Tick += (sender, e) =>
			{
				// The topmost visible modal window; when there is none yet, the next tick tries
				// again.
				Form window = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
				if (window == null)
				{
					return;
				}
				// Only the message box form has a private msgbox_text field; a window without it
				// is taken as a file dialog.
				FieldInfo text = window.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				if (text == null)
				{
					// The file name box is the one plain, editable ComboBox; the exact type test
					// leaves out ComboBox subclasses.
					window.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
				}
				else if (!read.Contains(window))
				{
					// A message box that stays open for another tick is recorded once only.
					read.Add(window);
					messages.Add((string)text.GetValue(window));
				}
				((Button)window.AcceptButton).PerformClick();
			};
			timer.Start();
			press();
			timer.Dispose();
			return messages;
		}

		// A new file in a folder of sprite files alone: the dialogs open on the last folder used,
		// and Mono's file dialog can hang on closing while it makes thumbnails of images.
		static string TempPath()
		{
			string folder = Path.Combine(Path.GetTempPath(), "ImgEdit.Tests");
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, Guid.NewGuid().ToString() + ".spr");
		}

		/// <summary>
		/// Hardware ink of each of the 16 inks at start, in ink order; a saved file holds them at
		/// bytes 3 to 18, after mode, width and height.
		/// </summary>
		static readonly byte[] StartingInks = { 1, 24, 20, 6, 26, 0, 2, 8, 10, 12, 14, 16, 18, 22, 24, 16 };

		[Fact]
		public void StartOpensMode0With8x8SpriteAnd16Inks()
		{
			using (ImgEdit form = Open())
			{
				Assert.Equal(0, Get<NumericUpDown>(form, "numMode").Value);
				Assert.Equal(64, Cells(form).Count());
				Assert.Equal(16, InkRows(form).Count);
				Assert.Equal("Sprite image size 40", Get<Label>(form, "lblSizeStatus").Text);
				Assert.Equal(Blue, Colour(form, 7, 7));
			}
		}

		[Fact]
		public void ModeSetsInkRowsAndWidthLimit()
		{
			using (ImgEdit form = Open())
			{
				NumericUpDown mode = Get<NumericUpDown>(form, "numMode");
				NumericUpDown width = Get<NumericUpDown>(form, "numWidth");
				// Mode 0 has 16 ink rows, mode 1 four and mode 2 two.
				mode.Value = 1;
				Assert.Equal(4, InkRows(form).Count);
				Assert.Equal(255, width.Maximum);
				mode.Value = 2;
				Assert.Equal(2, InkRows(form).Count);
				Assert.Equal(255, width.Maximum);
				Get<NumericUpDown>(form, "numHeight").Value = 1;
				width.Value = 200;
				// Mode 0 lowers the width maximum to 160, so the width of 200 is clamped.
				mode.Value = 0;
				Assert.Equal(16, InkRows(form).Count);
				Assert.Equal(160, width.Value);
			}
		}

		[Fact]
		public void FewerInksSetMissingInksToZeroAndMoveCurrentInk()
		{
			using (ImgEdit form = Open())
			{
				// Ink 5 paints 0,0 and ink 3 paints 1,0; mode 1 keeps inks 0 to 3, so 0,0 drops to
				// ink 0 while ink 3 stays current, and mode 2 keeps inks 0 and 1, so both pixels
				// and the current ink fall to 0.
				Press(Sample(form, 5));
				Press(Cell(form, 0, 0));
				Press(Sample(form, 3));
				Press(Cell(form, 1, 0));
				Get<NumericUpDown>(form, "numMode").Value = 1;
				Assert.Equal("1,0", Painted(form));
				Assert.Equal(BorderStyle.Fixed3D, Sample(form, 3).BorderStyle);
				Get<NumericUpDown>(form, "numMode").Value = 2;
				Assert.Equal("", Painted(form));
				Assert.Equal(BorderStyle.Fixed3D, Sample(form, 0).BorderStyle);
				// The purge covers the buffer beyond the sprite too
				Get<NumericUpDown>(form, "numMode").Value = 0;
				Do(form, "Move left");
				Assert.Equal("", Painted(form));
			}
		}

		[Fact]
		public void SizeShowsBytesAndRefusesOver255()
		{
			using (ImgEdit form = Open())
			{
				Label status = Get<Label>(form, "lblSizeStatus");
				// The sizes fit height × (width / 2 + 1) in mode 0: 8 × 3 = 24, 8 × 5 = 40 at
				// start, 51 × 5 = 255, and 52 × 5 = 260 passes the 255 limit, which also disables
				// the image button.
				Get<NumericUpDown>(form, "numWidth").Value = 4;
				Assert.Equal(32, Cells(form).Count());
				Assert.Equal("Sprite image size 24", status.Text);
				Get<NumericUpDown>(form, "numWidth").Value = 8;
				Get<NumericUpDown>(form, "numHeight").Value = 51;
				Assert.Equal("Sprite image size 255", status.Text);
				Assert.True(Get<Button>(form, "btnImage").Enabled);
				Get<NumericUpDown>(form, "numHeight").Value = 52;
				Assert.Equal("Error: sprite too big", status.Text);
				Assert.False(Get<Button>(form, "btnImage").Enabled);
			}
		}

		[Fact]
		public void ZoomMinimumAndRestore()
		{
			using (ImgEdit form = Open())
			{
				PictureBox old = Cell(form, 0, 0);
				// New cells replace the old ones; in mode 0 a cell is 4 × zoom wide and 2 × zoom
				// high, so zoom 5 gives 20 × 10 and the minimum 4 × 2.
				Get<NumericUpDown>(form, "numZoom").Value = 5;
				Assert.True(old.IsDisposed);
				Assert.Equal(new Size(20, 10), Cell(form, 0, 0).Size);
				Get<Button>(form, "btnMinimun").PerformClick();
				Assert.Equal(new Size(4, 2), Cell(form, 0, 0).Size);
				Get<Button>(form, "bntRestore").PerformClick();
				Assert.Equal(5, Get<NumericUpDown>(form, "numZoom").Value);
				Assert.Equal(new Size(20, 10), Cell(form, 7, 7).Size);
			}
		}

		[Fact]
		public void GridBordersCellsAboveZoom1()
		{
			using (ImgEdit form = Open())
			{
				Get<CheckBox>(form, "chkGrid").Checked = true;
				Assert.Equal(BorderStyle.FixedSingle, Cell(form, 3, 3).BorderStyle);
				Get<Button>(form, "btnMinimun").PerformClick();
				Assert.Equal(BorderStyle.None, Cell(form, 3, 3).BorderStyle);
			}
		}

		[Fact]
		public void InkColourRecoloursSampleAndPixels()
		{
			using (ImgEdit form = Open())
			{
				// 0,0 takes the starting current ink 1; setting ink 0 to hardware ink 6 turns its
				// sample and the other 63 cells red, while 0,0 stays yellow.
				Press(Cell(form, 0, 0));
				InkRows(form).Single(c => (int)c.Tag == 0).Value = 6;
				Assert.Equal(Red, Sample(form, 0).BackColor.ToArgb());
				Assert.Equal(63, Cells(form).Count(c => c.BackColor.ToArgb() == Red));
				Assert.Equal(Yellow, Colour(form, 0, 0));
			}
		}

		[Fact]
		public void ClickOnSampleSelectsInk()
		{
			using (ImgEdit form = Open())
			{
				Assert.Equal(BorderStyle.Fixed3D, Sample(form, 1).BorderStyle);
				Press(Sample(form, 3));
				Assert.Equal(BorderStyle.Fixed3D, Sample(form, 3).BorderStyle);
				Assert.Equal(BorderStyle.None, Sample(form, 1).BorderStyle);
			}
		}

		[Fact]
		public void LeftClickPaintsCurrentInkOtherButtonsInk0()
		{
			using (ImgEdit form = Open())
			{
				Press(Cell(form, 2, 3));
				Assert.Equal(Yellow, Colour(form, 2, 3));
				Press(Cell(form, 2, 3), MouseButtons.Right);
				Assert.Equal(Blue, Colour(form, 2, 3));
			}
		}

		[Fact]
		public void LoadReadsModeSizeInksAndPixels()
		{
			string path = TempPath();
			byte[] inks = new byte[16];
			inks[0] = 6;
			inks[2] = 26;
			inks[3] = 1;
			// Mode 1, width 4, height 2, 16 ink bytes, then one ink index per pixel, row by row:
			// 1, 2, 3, 0 pick inks holding hardware 0, 26, 1 and 6, shown black, white, blue and
			// red; the last byte makes 3,1 ink 1, black.
			File.WriteAllBytes(path, new byte[] { 1, 4, 2 }.Concat(inks).Concat(new byte[] { 1, 2, 3, 0, 0, 0, 0, 1 }).ToArray());
			using (ImgEdit form = Open())
			{
				Assert.Empty(Answer(() => Do(form, "Load"), path));
				Assert.Equal(1, Get<NumericUpDown>(form, "numMode").Value);
				Assert.Equal(8, Cells(form).Count());
				Assert.Equal(2, Get<NumericUpDown>(form, "numHeight").Value);
				Assert.Equal(new decimal[] { 6, 0, 26, 1 }, InkRows(form).Select(c => c.Value));
				Assert.Equal(new[] { Black, White, Blue, Red }, Enumerable.Range(0, 4).Select(x => Colour(form, x, 0)));
				Assert.Equal(Black, Colour(form, 3, 1));
			}
			File.Delete(path);
		}

		[Fact]
		public void LoadRefusesInvalidFiles()
		{
			// Mode 0, a 1 × 1 sprite, the starting inks and one pixel byte make 20 bytes; each bad
			// file changes one thing: cut to 18 bytes, mode 3, hardware ink 27 in the last ink
			// byte, height 201 with a pixel byte per row, or one byte too many.
			byte[] valid = new byte[] { 0, 1, 1 }.Concat(StartingInks).Concat(new byte[] { 0 }).ToArray();
			Func<int, byte, byte[]> with = (index, value) =>
			{
				byte[] content = (byte[])valid.Clone();
				content[index] = value;
				return content;
			};
			byte[][] files =
			{
				valid.Take(18).ToArray(),
				with(0, 3),
				with(18, 27),
				with(2, 201).Concat(new byte[200]).ToArray(),
				valid.Concat(new byte[] { 0 }).ToArray(),
			};
			string path = TempPath();
			using (ImgEdit form = Open())
			{
				Press(Cell(form, 0, 0));
				foreach (byte[] content in files)
				{
					File.WriteAllBytes(path, content);
					Assert.Equal(new[] { "Invalid file format" }, Answer(() => Do(form, "Load"), path));
					Assert.Equal(64, Cells(form).Count());
					Assert.Equal("0,0", Painted(form));
				}
			}
			File.Delete(path);
		}

		[Fact]
		public void SaveWritesModeSizeInksAndPixels()
		{
			string path = TempPath();
			using (ImgEdit form = Open())
			{
				Press(Cell(form, 1, 0));
				Assert.Empty(Answer(() => Do(form, "Save"), path));
			}
			byte[] expected = new byte[] { 0, 8, 8 }.Concat(StartingInks).Concat(new byte[64]).ToArray();
			// Pixel 1,0 follows the 3 header bytes and 16 ink bytes, at 3 + 16 + 1 = 20, and holds
			// ink 1.
			expected[20] = 1;
			Assert.Equal(expected, File.ReadAllBytes(path));
			File.Delete(path);
		}

		[Fact]
		public void EraseFillsWithCurrentInk()
		{
			using (ImgEdit form = Open())
			{
				Press(Sample(form, 3));
				Do(form, "Erase");
				Assert.All(Cells(form), c => Assert.Equal(Red, c.BackColor.ToArgb()));
			}
		}

		[Fact]
		public void MoveShiftsPixels()
		{
			using (ImgEdit form = Open())
			{
				Press(Cell(form, 0, 0));
				Do(form, "Move right");
				Assert.Equal("1,0", Painted(form));
				Do(form, "Move down");
				Assert.Equal("1,1", Painted(form));
				Do(form, "Move left");
				Assert.Equal("0,1", Painted(form));
				Do(form, "Move up");
				Assert.Equal("0,0", Painted(form));
			}
		}

		[Fact]
		public void MirrorFlipsPixels()
		{
			using (ImgEdit form = Open())
			{
				Press(Cell(form, 0, 0));
				Press(Cell(form, 1, 2));
				// Left-right maps x to 7 − x and up-down maps y to 7 − y: 0,0 and 1,2 become 7,0
				// and 6,2, then 7,7 and 6,5, listed in row order.
				Do(form, "Mirror left-right");
				Assert.Equal("7,0 6,2", Painted(form));
				Do(form, "Mirror up-down");
				Assert.Equal("6,5 7,7", Painted(form));
			}
		}

		[Fact]
		public void RotateTurnsSquareSprites()
		{
			using (ImgEdit form = Open())
			{
				Press(Cell(form, 0, 0));
				// Rotating left takes the top-left pixel to 0,7; right brings it back, and a
				// second right moves it to 7,0.
				Do(form, "Rotate left");
				Assert.Equal("0,7", Painted(form));
				Do(form, "Rotate right");
				Assert.Equal("0,0", Painted(form));
				Do(form, "Rotate right");
				Assert.Equal("7,0", Painted(form));
			}
		}

		[Fact]
		public void RotateRefusesSpritesNotSquare()
		{
			using (ImgEdit form = Open())
			{
				Press(Cell(form, 0, 0));
				Get<NumericUpDown>(form, "numWidth").Value = 7;
				foreach (string operation in new[] { "Rotate left", "Rotate right" })
				{
					Assert.Equal(new[] { "Width and height values are differents" }, Answer(() => Do(form, operation)));
					Assert.Equal("0,0", Painted(form));
				}
			}
		}

		[Fact]
		public void InksToClipboardListsTheModesInks()
		{
			using (ImgEdit form = Open())
			{
				Get<NumericUpDown>(form, "numMode").Value = 1;
				Get<Button>(form, "btnInks").PerformClick();
				Assert.Equal("array byte Inks = { 1, 24, 20, 6 };", Clipboard.GetText());
			}
		}

		[Fact]
		public void ImageToClipboardGivesShiftedScreenBytes()
		{
			using (ImgEdit form = Open())
			{
				Func<int, int, List<string>> image = (mode, ink) =>
				{
					Get<NumericUpDown>(form, "numMode").Value = mode;
					Press(Sample(form, ink));
					Press(Cell(form, 0, 0));
					Get<Button>(form, "btnImage").PerformClick();
					string text = Clipboard.GetText();
					Assert.StartsWith("array byte Image = { ", text);
					Assert.EndsWith(" };", text);
					// The 21-character prefix and 3-character suffix are cut off, and the values
					// are split at each comma and space.
					return text.Substring(21, text.Length - 24).Split(new[] { ", " }, StringSplitOptions.None).ToList();
				};
				List<string> values = image(1, 3);
				// In mode 1, 3 and 24 fit 8 / 4 + 1 bytes per row and 8 such rows; four blocks of
				// 24 follow the 4 header values, each opening with the painted pixel's byte
				// shifted one pixel further, #88, #44, #22, #11, and the other 92 bytes are #00.
				Assert.Equal(new[] { "8", "8", "3", "24" }, values.Take(4));
				Assert.Equal(100, values.Count);
				Assert.Equal(new[] { "#88", "#44", "#22", "#11" }, new[] { 4, 28, 52, 76 }.Select(i => values[i]));
				Assert.Equal(92, values.Count(v => v == "#00"));
				values = image(0, 5);
				// Mode 0 gives 5 = 8 / 2 + 1 and 40 = 8 × 5, with two blocks opening at 4 and 44:
				// #A0 and its one-pixel shift #50.
				Assert.Equal(new[] { "8", "8", "5", "40" }, values.Take(4));
				Assert.Equal(new[] { "#A0", "#50" }, new[] { 4, 44 }.Select(i => values[i]));
			}
		}
	}
}
