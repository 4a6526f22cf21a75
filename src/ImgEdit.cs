/*
 * A Windows Forms editor for small Amstrad CPC sprites in screen modes 0, 1 and 2. It keeps one
 * ink number per pixel in a fixed 255 by 200 buffer, and a table of 16 hardware colours indexed by
 * ink. Each change to mode, size, zoom, grid or colours rebuilds the ink panel (DibujarTintas),
 * the pixel grid (DibujarPixeles) or both from new controls. Clicks on those controls write back
 * into the buffer or the selected ink. The Do button runs the combo box operation on the buffer:
 * load, save, fill, shift, mirror or rotate. The clipboard buttons emit the mode's inks, and the
 * image packed into screen bytes once per sub-byte pixel shift; numMode.Value indexes every
 * per-mode table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ImgEditSprUtilCPC
{
	public class ImgEdit : System.Windows.Forms.Form
	{
        /// <summary>
        /// Upper bounds of the pixel buffer; 255 also fits the single width byte of the saved file,
        /// and 200 matches numHeight's maximum.
        /// </summary>
        private const int MÁXIMO_ANCHO = 255;
        private const int MÁXIMO_ALTO = 200;

        /// <summary>
        /// lblTintas, numColores and picColores are parallel arrays with one entry per ink of the
        /// current mode, rebuilt by DibujarTintas; the index is the ink number, also stored in each
        /// control's Tag.
        /// </summary>
        private System.Windows.Forms.Label[] lblTintas;
        private System.Windows.Forms.NumericUpDown[] numColores;
        private System.Windows.Forms.PictureBox[] picColores;
        /// <summary>
        /// One PictureBox per visible pixel, indexed [x, y] and rebuilt by DibujarPixeles; its size
        /// follows numWidth and numHeight, not the buffer size.
        /// </summary>
        private PictureBox[,] picPixeles;

        /// <summary>
        /// Hardware colour (0 to 26) for each of the 16 inks, indexed by ink number; all 16 are
        /// kept and saved even in modes that show only 4 or 2.
        /// </summary>
        private byte[] Colores = new byte[] {1, 24, 20, 6,
                                             26, 0, 2, 8,
                                             10, 12, 14, 16,
                                             18, 22, 24, 16 };
        /// <summary>
        /// Ink number of every cell, indexed [x, y]; fills and shifts work on the whole 255 by 200
        /// area, while only the top-left width by height part is shown, saved and exported.
        /// </summary>
        private byte[,] Pixeles = new byte[MÁXIMO_ANCHO, MÁXIMO_ALTO]; // No problem: arrays filled with 0 at creation
        /// <summary>
        /// Ink used by left clicks and fills; it must stay below TintasPorModo() because it indexes
        /// picColores.
        /// </summary>
        private byte actual = 1;

        /// <summary>
        /// Zoom saved by Minimum for Restore; its start value 10 matches numZoom's designer value.
        /// </summary>
        private decimal zoom = 10;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.NumericUpDown numHeight;
		private System.Windows.Forms.NumericUpDown numZoom;
		private System.Windows.Forms.NumericUpDown numMode;
		private System.Windows.Forms.NumericUpDown numWidth;
		private System.Windows.Forms.Button btnInks;
		private System.Windows.Forms.Button btnImage;
		private System.Windows.Forms.CheckBox chkGrid;
		private System.Windows.Forms.ComboBox cmbOperation;
		private System.Windows.Forms.Button bntDo;
		private System.Windows.Forms.Label lblSizeStatus;
		private System.Windows.Forms.OpenFileDialog dlgLoad;
		private System.Windows.Forms.SaveFileDialog dlgSave;
		private System.Windows.Forms.Button bntRestore;
		private System.Windows.Forms.Button btnMinimun;
		#region Constructor, destructor and setup

        public ImgEdit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Controls are built here, after InitializeComponent has given numMode, numWidth,
        /// numHeight and numZoom their values.
        /// </summary>
        private void ImgEdit_Load(object sender, EventArgs e)
        {
            DibujarTintas();
            DibujarPixeles();
        }

		#endregion

		#region Controls event handlers

        private void numColores_ValueChanged(object sender, EventArgs e)
        {
            NumericUpDown nudColores = (NumericUpDown)sender;
            byte value = (byte)nudColores.Value;
            // Tag holds the ink number set in DibujarTintas; the whole grid is redrawn because
            // every pixel of that ink changes colour.
            int index = int.Parse(nudColores.Tag.ToString());
            Colores[index] = value;
            picColores[index].BackColor = ColorCPC(value);
            DibujarPixeles();
        }

        private void numMode_ValueChanged(object sender, EventArgs e)
        {
            // Lowering Maximum to 160 for mode 0 also brings a larger width down to 160, which
            // fires numSize_ValueChanged and a redraw.
            numWidth.Maximum = AnchoPorModo();

            // Control of the maximum valid ink number after the number of inks changes
            int máximaTinta = TintasPorModo() - 1;

            // Change to a valid ink at biggest gray
            if (actual > máximaTinta)
            {
                // This must happen before DibujarTintas, which marks picColores[actual]; going
                // from mode 0 with ink 9 to mode 1 (4 inks) resets it to 0.
                actual = 0;
            }
            // Removal of any invalid ink in the pixels
            for (int Alto = 0; Alto < MÁXIMO_ALTO; Alto++)
            {
                for (int Ancho = 0; Ancho < MÁXIMO_ANCHO; Ancho++)
                {
                    // Hidden cells are cleared too, and returning to a mode with more inks does
                    // not bring the old inks back.
                    if (Pixeles[Ancho, Alto] > máximaTinta)
                    {
                        Pixeles[Ancho, Alto] = 0;
                    }
                }
            }

            // The ink panel is rebuilt for the new ink count first, then the grid.
            DibujarTintas();
            DibujarPixeles();
        }

        /// <summary>
        /// Shared by numWidth, numHeight and chkGrid, so any size or grid change rebuilds the whole
        /// grid.
        /// </summary>
        private void numSize_ValueChanged(object sender, EventArgs e)
        {
            DibujarPixeles();
        }

        /// <summary>
        /// Zoom changes only cell size and position, yet the grid is rebuilt entirely.
        /// </summary>
        private void numZoom_ValueChanged(object sender, EventArgs e)
        {
            DibujarPixeles();
        }

        private void btnMinimun_Click(object sender, EventArgs e)
        {
            // Setting numZoom fires numZoom_ValueChanged, which already redraws; the explicit call
            // covers a value that was already 1, where no event fires.
            zoom = numZoom.Value;
            numZoom.Value = 1;
            DibujarPixeles();
        }

        private void bntRestore_Click(object sender, EventArgs e)
        {
            // Puts back the zoom saved by Minimum, or 10 if Minimum was never pressed.
            numZoom.Value = zoom;
            DibujarPixeles();
        }

        private void picColores_Click(object sender, EventArgs e)
        {
            PictureBox picColor = (PictureBox)sender;

            // The old ink is unmarked before actual changes, so only one sample has the 3D border.
            picColores[actual].BorderStyle = BorderStyle.None;
            actual = byte.Parse(picColor.Tag.ToString());
            picColores[actual].BorderStyle = BorderStyle.Fixed3D;
        }

        private void picPixel_MouseClick(object sender, MouseEventArgs e)
        {
            // Click right set transparent color
            PictureBox picture = (PictureBox)sender;
            string[] tag = picture.Tag.ToString().Split(',');
            // Any button other than left, middle included, paints ink 0.
            byte inkNumber = e.Button == MouseButtons.Left ? actual : (byte)0;
            Pixeles[int.Parse(tag[0]), int.Parse(tag[1])] = inkNumber;
            // Only this pixel's box is recoloured; no full redraw is needed.
            picture.BackColor = ColorCPC(Colores[inkNumber]);
        }

        /// <summary>
        /// SelectedIndex follows the item order of cmbOperation; with nothing selected it is -1 and
        /// no case runs.
        /// </summary>
        private void bntDo_Click(object sender, EventArgs e)
        {
            // Action executed depending selected action in the listbox
            switch (cmbOperation.SelectedIndex)
            {
                case 0: // Load
                    if (dlgLoad.ShowDialog() == DialogResult.OK)
                    {
                        // Read sprite file
                        byte[] content = System.IO.File.ReadAllBytes(dlgLoad.FileName);
                        // Layout: byte 0 mode, byte 1 width, byte 2 height, bytes 3 to 18 the 16
                        // hardware colours, then width times height ink numbers row by row; 19
                        // bytes is the header alone.
                        if (content.Length < 19)
                        {
                            MessageBox.Show("Invalid file format", "Error", MessageBoxButtons.OK);
                            break;
                        }
                        // Check the sprite consistency
                        int errors = 0;
                        // Each failed check adds to errors, so all are evaluated before one
                        // message; an 8 by 8 sprite passes the length check only at 19 + 8 * 8 =
                        // 83 bytes.
                        if (content[0] > 2)
                        {
                            errors++;
                        }
                        // Maximum width no checked due to 255 chars maximum. Always correct.
                        if (content[2] > MÁXIMO_ALTO)
                        {
                            errors++;
                        }
                        for (int i = 3; i <= 18; i++)
                        {
                            if (content[i] > 26)
                            {
                                errors++;
                            }
                        }
                        // Uncontrolled byte[1] values is controlled by length: if Width
                        // was invalid, an exception will be rased.
                        if ((19 + content[1] * content[2]) != content.Length)
                        {
                            errors++;
                        }
                        if (errors > 0)
                        {
                            MessageBox.Show("Invalid file format", "Error", MessageBoxButtons.OK);
                        }
                        else
                        {
                            // Now its time to load the sprite in memory
                            numMode.Value = content[0];
                            // Mode is set first so numWidth.Maximum already fits the new mode;
                            // each assignment that changes a value fires its handler and a redraw.
                            numWidth.Value = content[1];
                            numHeight.Value = content[2];
                            for (int i = 0; i <= 15; i++)
                            {
                                Colores[i] = content[i + 3];
                            }
                            // Pixels are read in the same row-by-row order Save writes them; cells
                            // outside the loaded width and height keep their earlier inks.
                            int posición = 19;
                            for (int Alto = 0; Alto < content[2]; Alto++)
                            {
                                for (int Ancho = 0; Ancho < content[1]; Ancho++)
                                {
                                    Pixeles[Ancho, Alto] = content[posición];
                                    posición++;
                                }
                            }
                            // The ink panel is rebuilt so the loaded colours show in the selectors
                            // and samples.
                            DibujarTintas();
                            DibujarPixeles();
                        }
                    }
                    break;

                case 1: // Save
                    if (dlgSave.ShowDialog() == DialogResult.OK)
                    {
                        // Only the visible width by height area follows the 19-byte header; all 16
                        // colours are written regardless of mode.
                        int width = (int)numWidth.Value;
                        int height = (int)numHeight.Value;
                        byte[] content = new byte[19 + width * height];
                        content[0] = (byte)numMode.Value;
                        content[1] = (byte)width;
                        content[2] = (byte)height;
                        for (int i = 0; i <= 15; i++)
                        {
                            content[i + 3] = Colores[i];
                        }
                        int posición = 19;
                        for (int Alto = 0; Alto < height; Alto++)
                        {
                            for (int Ancho = 0; Ancho < width; Ancho++)
                            {
                                content[posición] = Pixeles[Ancho, Alto];
                                posición++;
                            }
                        }
                        System.IO.File.WriteAllBytes(dlgSave.FileName, content);
                    }
                    break;

                case 2: // Clean
                    // Fills the whole buffer with the selected ink, not ink 0.
                    for (int Alto = 0; Alto < MÁXIMO_ALTO; Alto++)
                    {
                        for (int Ancho = 0; Ancho < MÁXIMO_ANCHO; Ancho++)
                        {
                            Pixeles[Ancho, Alto] = actual;
                        }
                    }
                    DibujarPixeles();
                    break;

                case 3: // Move left
                    // Rows shift over all 255 columns, so the column just past the visible width
                    // slides into view; column 0 is lost and the last column becomes ink 0.
                    for (int Alto = 0; Alto < MÁXIMO_ALTO; Alto++)
                    {
                        for (int Ancho = 0; Ancho < MÁXIMO_ANCHO - 1; Ancho++)
                        {
                            Pixeles[Ancho, Alto] = Pixeles[Ancho + 1, Alto];
                        }
                        Pixeles[MÁXIMO_ANCHO - 1, Alto] = 0;
                    }
                    DibujarPixeles();
                    break;

                case 4: // Move right
                    for (int Alto = 0; Alto < MÁXIMO_ALTO; Alto++)
                    {
                        // Walks right to left so each source cell is read before it is
                        // overwritten; column 254 is lost.
                        for (int Ancho = MÁXIMO_ANCHO - 1; Ancho > 0; Ancho--)
                        {
                            Pixeles[Ancho, Alto] = Pixeles[Ancho - 1, Alto];
                        }
                        Pixeles[0, Alto] = 0;
                    }
                    DibujarPixeles();
                    break;

                case 5: // Move up
                    for (int Ancho = 0; Ancho < MÁXIMO_ANCHO; Ancho++)
                    {
                        // Same as Move left on columns: row 0 is lost and row 199 becomes ink 0.
                        for (int Alto = 0; Alto < MÁXIMO_ALTO - 1; Alto++)
                        {
                            Pixeles[Ancho, Alto] = Pixeles[Ancho, Alto + 1];
                        }
                        Pixeles[Ancho, MÁXIMO_ALTO - 1] = 0;
                    }
                    DibujarPixeles();
                    break;

                case 6: // Move down
                    for (int Ancho = 0; Ancho < MÁXIMO_ANCHO; Ancho++)
                    {
                        // Bottom-up order for the same reason as Move right; row 199 is lost.
                        for (int Alto = MÁXIMO_ALTO - 1; Alto > 0; Alto--)
                        {
                            Pixeles[Ancho, Alto] = Pixeles[Ancho, Alto - 1];
                        }
                        Pixeles[Ancho, 0] = 0;
                    }
                    DibujarPixeles();
                    break;

                case 7: // Mirror left-right
                    // lastWidth and lastHeight are declared here in the switch block's scope and
                    // only reassigned by the later cases.
                    int lastWidth = (int)numWidth.Value;
                    int lastHeight = (int)numHeight.Value;
                    // Only cells both right of the width and below the height get the selected
                    // ink; cells beside the sprite in one direction keep their inks.
                    for (int Alto = lastHeight; Alto < MÁXIMO_ALTO; Alto++)
                    {
                        for (int Ancho = lastWidth; Ancho < MÁXIMO_ANCHO; Ancho++)
                        {
                            Pixeles[Ancho, Alto] = actual;
                        }
                    }
                    for (int Alto = 0; Alto < lastHeight; Alto++)
                    {
                        // Swaps column x with width - 1 - x for x below width / 2; width 8 swaps
                        // 0-7, 1-6, 2-5 and 3-4, while width 7 swaps three pairs and leaves column
                        // 3 in place.
                        for (int Ancho = 0; Ancho < lastWidth / 2; Ancho++)
                        {
                            int Mirror = lastWidth - Ancho - 1;
                            byte temporal = Pixeles[Ancho, Alto];
                            Pixeles[Ancho, Alto] = Pixeles[Mirror, Alto];
                            Pixeles[Mirror, Alto] = temporal;
                        }
                    }
                    DibujarPixeles();
                    break;

                case 8: // Mirror up-down
                    lastWidth = (int)numWidth.Value;
                    lastHeight = (int)numHeight.Value;
                    for (int Alto = lastHeight; Alto < MÁXIMO_ALTO; Alto++)
                    {
                        for (int Ancho = lastWidth; Ancho < MÁXIMO_ANCHO; Ancho++)
                        {
                            Pixeles[Ancho, Alto] = actual;
                        }
                    }
                    for (int Ancho = 0; Ancho < lastWidth; Ancho++)
                    {
                        // Same swap on rows; height 5 swaps rows 0-4 and 1-3 and leaves row 2.
                        for (int Alto = 0; Alto < lastHeight / 2; Alto++)
                        {
                            int Mirror = lastHeight - Alto - 1;
                            byte temporal = Pixeles[Ancho, Alto];
                            Pixeles[Ancho, Alto] = Pixeles[Ancho, Mirror];
                            Pixeles[Ancho, Mirror] = temporal;
                        }
                    }
                    DibujarPixeles();
                    break;

                case 9: // Rotate left
                    lastWidth = (int)numWidth.Value;
                    lastHeight = (int)numHeight.Value;
                    // Rotation runs only on a square area; this break also skips the redraw.
                    if (lastWidth != lastHeight)
                    {
                        MessageBox.Show("Width and height values are differents", "Error", MessageBoxButtons.OK);
                        break;
                    }
                    else
                    {
                        for (int Alto = lastHeight; Alto < MÁXIMO_ALTO; Alto++)
                        {
                            for (int Ancho = lastWidth; Ancho < MÁXIMO_ANCHO; Ancho++)
                            {
                                Pixeles[Ancho, Alto] = actual;
                            }
                        }
                        // A separate buffer is needed because a source cell may already have been
                        // written as a destination.
                        byte[,] rotado = new byte[lastWidth, lastHeight];
                        for (int Alto = 0; Alto < lastHeight; Alto++)
                        {
                            for (int Ancho = 0; Ancho < lastWidth; Ancho++)
                            {
                                // new[x, y] = old[N - 1 - y, x]; with N 8, new[0, 0] takes old[7,
                                // 0], so the top-right corner moves to the top-left, a quarter
                                // turn anticlockwise. Reading Pixeles[Alto, Ancho] with swapped
                                // indices works only because width equals height.
                                rotado[Ancho, (lastHeight - Alto - 1)] = Pixeles[Alto, Ancho];
                            }
                        }
                        for (int Alto = 0; Alto < lastHeight; Alto++)
                        {
                            for (int Ancho = 0; Ancho < lastWidth; Ancho++)
                            {
                                Pixeles[Ancho, Alto] = rotado[Ancho, Alto];
                            }
                        }
                    }
                    DibujarPixeles();
                    break;

                case 10: // Rotate right
                    lastWidth = (int)numWidth.Value;
                    lastHeight = (int)numHeight.Value;
                    if (lastWidth != lastHeight)
                    {
                        MessageBox.Show("Width and height values are differents", "Error", MessageBoxButtons.OK);
                        break;
                    }
                    else
                    {
                        for (int Alto = lastHeight; Alto < MÁXIMO_ALTO; Alto++)
                        {
                            for (int Ancho = lastWidth; Ancho < MÁXIMO_ANCHO; Ancho++)
                            {
                                Pixeles[Ancho, Alto] = actual;
                            }
                        }
                        byte[,] rotado = new byte[lastWidth, lastHeight];
                        for (int Alto = 0; Alto < lastHeight; Alto++)
                        {
                            for (int Ancho = 0; Ancho < lastWidth; Ancho++)
                            {
                                // new[x, y] = old[y, N - 1 - x]; with N 8, new[0, 0] takes old[0,
                                // 7], so the bottom-left corner moves to the top-left, a quarter
                                // turn clockwise.
                                rotado[(lastWidth - Alto - 1), Ancho] = Pixeles[Ancho, Alto];
                            }
                        }
                        for (int Alto = 0; Alto < lastHeight; Alto++)
                        {
                            for (int Ancho = 0; Ancho < lastWidth; Ancho++)
                            {
                                Pixeles[Ancho, Alto] = rotado[Ancho, Alto];
                            }
                        }
                    }
                    DibujarPixeles();
                    break;
            }
        }

        // Build the ink labels, colour selectors and colour samples for the selected mode
        private void DibujarTintas()
        {
            // Remove the previous ink controls
            if (lblTintas != null)
            {
                // Old controls are removed from the form and disposed before the arrays are
                // replaced, so a rebuild leaves no earlier rows behind.
                foreach (Label lblTinta in lblTintas)
                {
                    this.Controls.Remove(lblTinta);
                    lblTinta.Dispose();
                }
            }
            if (numColores != null)
            {
                foreach (NumericUpDown numColor in numColores)
                {
                    this.Controls.Remove(numColor);
                    numColor.Dispose();
                }
            }
            if (picColores != null)
            {
                foreach (PictureBox picColor in picColores)
                {
                    this.Controls.Remove(picColor);
                    picColor.Dispose();
                }
            }

            // Rows are 26 pixels apart from y 164, one per ink: 16 in mode 0, 4 in mode 1, 2 in
            // mode 2.
            int tintas = TintasPorModo();
            lblTintas = new Label[tintas];
            numColores = new NumericUpDown[tintas];
            picColores = new PictureBox[tintas];
            for (int tinta = 0; tinta < tintas; tinta++)
            {
                lblTintas[tinta] = new Label();
                lblTintas[tinta].Left = 15;
                lblTintas[tinta].Top = 26 * tinta + 166;
                lblTintas[tinta].Text = tinta.ToString();
                lblTintas[tinta].AutoSize = true;
                this.Controls.Add(lblTintas[tinta]);

                numColores[tinta] = new NumericUpDown();
                numColores[tinta].Width = 42;
                numColores[tinta].Height = 20;
                numColores[tinta].Left = 42;
                numColores[tinta].Top = 26 * tinta + 164;
                numColores[tinta].Minimum = 0;
                numColores[tinta].Maximum = 26;
                // Value is set before ValueChanged is hooked, so building the selectors does not
                // call numColores_ValueChanged; Colores entries must lie in 0 to 26 to fit
                // Maximum.
                numColores[tinta].Value = Colores[tinta];
                // The ink number is stored as an int and read back through ToString and parsing in
                // the handlers.
                numColores[tinta].Tag = tinta;
                numColores[tinta].ValueChanged += new System.EventHandler(this.numColores_ValueChanged);
                this.Controls.Add(numColores[tinta]);

                picColores[tinta] = new PictureBox();
                picColores[tinta].Width = 20;
                picColores[tinta].Height = 20;
                picColores[tinta].Left = 91;
                picColores[tinta].Top = 26 * tinta + 164;
                picColores[tinta].BackColor = ColorCPC(Colores[tinta]);
                picColores[tinta].Tag = tinta;
                picColores[tinta].Click += new System.EventHandler(this.picColores_Click);
                this.Controls.Add(picColores[tinta]);
            }
            // Requires actual below the new ink count, which numMode_ValueChanged ensures before
            // calling here.
            picColores[actual].BorderStyle = BorderStyle.Fixed3D;
        }

        // Build the pixel grid for the current size, zoom and mode
        private void DibujarPixeles()
        {
            // Remove the previous pixel grid
            if (picPixeles != null)
            {
                foreach (PictureBox picPixel in picPixeles)
                {
                    this.Controls.Remove(picPixel);
                    picPixel.Dispose();
                }
            }

            // A width or height of 0 gives an empty grid, and the size below becomes 0.
            picPixeles = new PictureBox[(int)numWidth.Value, (int)numHeight.Value];
            // Cells are zoom times the mode factor wide and zoom times 2 high; at zoom 10 mode 0
            // gives 40 by 20 and mode 2 gives 10 by 20.
            int anchoPixel = (int)numZoom.Value * FactorPorModo();
            int altoPixel = (int)numZoom.Value * 2;
            BorderStyle borde = (chkGrid.Checked && numZoom.Value > 1) ? BorderStyle.FixedSingle : BorderStyle.None;
            for (int Alto = 0; Alto < numHeight.Value; Alto++)
            {
                for (int Ancho = 0; Ancho < numWidth.Value; Ancho++)
                {
                    picPixeles[Ancho, Alto] = new PictureBox();
                    picPixeles[Ancho, Alto].Width = anchoPixel;
                    picPixeles[Ancho, Alto].Height = altoPixel;
                    // The grid starts at (159, 45), right of the ink panel, and positions scale
                    // with the cell size.
                    picPixeles[Ancho, Alto].Left = anchoPixel * Ancho + 159;
                    picPixeles[Ancho, Alto].Top = altoPixel * Alto + 45;
                    // Colour is found in two steps: cell ink number to Colores hardware colour,
                    // then ColorCPC to RGB.
                    picPixeles[Ancho, Alto].BackColor = ColorCPC(Colores[Pixeles[Ancho, Alto]]);
                    picPixeles[Ancho, Alto].BorderStyle = borde;
                    // picPixel_MouseClick splits this "x,y" Tag to find the buffer cell.
                    picPixeles[Ancho, Alto].Tag = Ancho.ToString() + "," + Alto.ToString();
                    picPixeles[Ancho, Alto].MouseClick += new System.Windows.Forms.MouseEventHandler(this.picPixel_MouseClick);
                    this.Controls.Add(picPixeles[Ancho, Alto]);
                }
            }

            // The sprite image must fit in 255 bytes
            int tamaño = BytesAnchoPorModo() * (int)numHeight.Value;
            // Mode 1, 8 by 8: 3 bytes per row times 8 is 24, under the limit; the Image button is
            // disabled whenever the size exceeds 255.
            lblSizeStatus.Text = tamaño > 255 ? "Error: sprite too big" : "Sprite image size " + tamaño.ToString();
            btnImage.Enabled = tamaño <= 255;
        }

        // Return the number of ink per selected screen mode
        private int TintasPorModo()
        {
            // Indexed by numMode.Value, which the designer limits to 0 to 2; the other per-mode
            // tables below index the same way.
            return new int[] { 16, 4, 2 }[(int)numMode.Value];
        }

        // Return the maximum pixels number per selected screen mode
        private int AnchoPorModo()
        {
            // Mode 0 is limited to 160 pixels, modes 1 and 2 to the buffer width.
            return new int[] { 160, MÁXIMO_ANCHO, MÁXIMO_ANCHO }[(int)numMode.Value];
        }

        // Return the factor by mode value for showing pixel in pictures grid
        private int FactorPorModo()
        {
            // Cell width multiplier: a mode 0 pixel shows four times as wide as a mode 2 pixel, in
            // step with 2, 4 and 8 pixels per byte.
            return new int[] { 4, 2, 1 }[(int)numMode.Value];
        }

        // Return the number of pixels into a byte by the actual mode
        private int PixelesPorModo()
        {
            return new int[] { 2, 4, 8 }[(int)numMode.Value];
        }

        // Return the width in bytes for the actual mode and width
        private int BytesAnchoPorModo()
        {
            // Adjust the last byte if needed
            int pixelesPorByte = PixelesPorModo();
            // The result matches the bytes spanned by the widest shifted copy in btnImage_Click,
            // whose last pixel sits at offset width + pixelesPorByte - 2. Mode 0, width 8:
            // anchoAjustado 9, 9 / 2 = 4, remainder 1, so 5 bytes; width 7 gives 4. Width 0 still
            // gives 1 byte in every mode.
            int anchoAjustado = (int)numWidth.Value + pixelesPorByte - 1;
            // Mode 2, width 8: anchoAjustado 15, 15 / 8 = 1, remainder 7, so 2 bytes, enough for
            // the copy shifted by 7 pixels.
            int Result = anchoAjustado / pixelesPorByte;
            // (Width+pixelesPorByte-1)/pixelesPorByte rounded up
            if ((anchoAjustado % pixelesPorByte) > 0)
            {
                Result++;
            }
            return Result;
        }

        // Return the scrptrum color for an Amstrad CPC hardware ink
        private Color ColorCPC(int p_color)
        {
            // Levels 0, 127 and 255 per channel; the index is green * 9 + red * 3 + blue with each
            // level counted 0, 1 or 2, so 1 is dark blue, 3 dark red, 9 dark green and 26 white.
            int[,] RGB = new int[27, 3] {
                {0,0,0}, {0,0,127}, {0,0,255},
                {127,0,0}, {127,0,127}, {127,0,255},
                {255,0,0}, {255,0,127}, {255,0,255},
                {0,127,0}, {0,127,127}, {0,127,255},
                {127,127,0}, {127,127,127}, {127,127,255},
                {255,127,0}, {255,127,127}, {255,127,255},
                {0,255,0}, {0,255,127}, {0,255,255},
                { 127,255,0}, {127,255,127}, {127,255,255},
                {255,255,0}, {255,255,127}, {255,255,255}
            };
            // p_color must be 0 to 26; callers take it from Colores, which the selectors and the
            // load check keep in that range.
            return Color.FromArgb(255, RGB[p_color, 0], RGB[p_color, 1], RGB[p_color, 2]);
        }

        private void btnInks_Click(object sender, EventArgs e)
        {
            // Only the current mode's inks are listed; mode 1 with the starting colours gives
            // "array byte Inks = { 1, 24, 20, 6 };".
            string content = "array byte Inks = { ";
            for (int tintas = TintasPorModo(), i = 0; i < tintas; i++)
            {
                content += Colores[i].ToString() + ((i < tintas - 1) ? ", " : " };");
            }
            System.Windows.Forms.Clipboard.Clear();
            System.Windows.Forms.Clipboard.SetText(content);
        }

        private void btnImage_Click(object sender, EventArgs e)
        {
            // The text holds width, height, bytes per row and bytes per copy, then pixelesPorByte
            // copies as #XX hex bytes. Mode 1, 8x8: 3 bytes per row, 24 per copy, 4 copies, 96
            // image bytes.
            int anchoPixeles = (int)numWidth.Value;
            int altoPixeles = (int)numHeight.Value;
            int anchoBytes = BytesAnchoPorModo();
            int pixelesPorByte = PixelesPorModo();
            // One buffer is reused for every shift and zeroed at its start, so bits from one copy
            // never carry into the next.
            byte[,] SpriteCPC = new byte[anchoBytes, altoPixeles];
            String content = "array byte Image = { " + numWidth.Value.ToString() + ", " + altoPixeles
                + ", " + anchoBytes.ToString() + ", " + (anchoBytes * altoPixeles).ToString();

            // Build a memory image for each displacement pixel in a byte
            for (int Desplazamiento = 0; Desplazamiento < pixelesPorByte; Desplazamiento++)
            {
                // Empty local memory image buffer
                for (int vbucle = 0; vbucle < altoPixeles; vbucle++)
                {
                    for (int hbucle = 0; hbucle < anchoBytes; hbucle++)
                    {
                        SpriteCPC[hbucle, vbucle] = 0;
                    }
                }
                // Calculate every memory buffer memory screen image byte
                for (int vbucle = 0; vbucle < altoPixeles; vbucle++)
                {
                    for (int hbucle = 0; hbucle < anchoPixeles; hbucle++)
                    {
                        // Pixel x of the copy shifted by s sits at position x + s: byte (x + s) /
                        // ppb, slot (x + s) % ppb. Mode 1, shift 3, x 7: position 10, byte 2, slot
                        // 2.
                        int offsetpixel = hbucle + Desplazamiento;
                        int offsetbyte = offsetpixel / pixelesPorByte;
                        int offsetbit = offsetpixel % pixelesPorByte;
                        // MáscaraByte clears exactly the bits this slot uses and ValorByte sets
                        // the ink's bits there, so other pixels in the same byte stay intact.
                        SpriteCPC[offsetbyte, vbucle] = (byte)((SpriteCPC[offsetbyte, vbucle] & MáscaraByte(offsetbit)) | ValorByte(Pixeles[hbucle, vbucle], offsetbit));
                    }
                }
                // Dump the memory screen image to clipboard
                for (int vbucle = 0; vbucle < altoPixeles; vbucle++)
                {
                    for (int hbucle = 0; hbucle < anchoBytes; hbucle++)
                    {
                        // Bytes are emitted row by row, anchoBytes per row, each as '#' plus two
                        // uppercase hex digits.
                        content += ", #" + SpriteCPC[hbucle, vbucle].ToString("X2");
                    }
                }
            }
            content += " };";
            System.Windows.Forms.Clipboard.Clear();
            System.Windows.Forms.Clipboard.SetText(content);

        }

        // Return the byte value mask for a pixel displacement in a byte
        private byte MáscaraByte(int p_desplazamiento)
        {
            // The base mask has 0 bits at slot 0: bits 7, 5, 3, 1 in mode 0, bits 7 and 3 in mode
            // 1, bit 7 in mode 2. Each right rotation moves them one bit down; mode 1 slot 1 gives
            // 0xBB (bits 6 and 2 clear), mode 0 slot 1 gives 0xAA.
            byte maskbase = new byte[3] { 0x55, 0x77, 0x7f }[(int)numMode.Value];
            for (int i = 1; i <= p_desplazamiento; i++)
            {
                // Rotate right the mask
                maskbase = (byte)((maskbase >> 1) | ((maskbase & 1) != 0 ? 0x80 : 0));
            }
            return maskbase;
        }


        // Return the bit value for a color displacement in a byte
        private byte ValorByte(int p_color, int p_desplazamiento)
        {
            // Ink bits go to the slot 0 positions and are shifted right by the slot, landing
            // exactly on the zero bits of MáscaraByte for the same slot.
            byte bitvalue = 0;
            switch ((int)numMode.Value)
            {
                // Mode 0, ink 5 (bits 0 and 2): 0x80 + 0x20 = 0xA0, and slot 1 gives 0x50.
                case 0:
                    // Black->0,Blue->0x80,White->0x20,Bright White->0x8 then swap value
                    bitvalue = (byte)((((p_color & 1) != 0 ? 0x80 : 0)
                                + ((p_color & 4) != 0 ? 0x20 : 0)
                                + ((p_color & 2) != 0 ? 0x08 : 0)
                                + ((p_color & 8) != 0 ? 0x02 : 0)) >> p_desplazamiento);
                    break;
                // Mode 1, ink 3: 0x88, and slot 2 gives 0x22.
                case 1:
                    // Black->0,Blue->0x80,Red->8,Magenta->0x88 thens swap value
                    bitvalue = (byte)((((p_color & 1) != 0 ? 0x80 : 0)
                                   + ((p_color & 2) != 0 ? 0x08 : 0)) >> p_desplazamiento);
                    break;
                // Mode 2 uses only ink bit 0; slot 7 gives 0x01.
                case 2:
                    bitvalue = (byte)(((p_color & 1) != 0 ? 0x80 : 0) >> p_desplazamiento);
                    break;
            }
            return bitvalue;
        }
        #endregion
        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // base.Dispose also disposes the controls still on the form, including the ink and
            // pixel controls built at run time.
            base.Dispose(disposing);
        }
        /// <summary>
        /// Form builder
        /// </summary>
        private void InitializeComponent()
        {
            this.numHeight = new System.Windows.Forms.NumericUpDown();
            this.numZoom = new System.Windows.Forms.NumericUpDown();
            this.numMode = new System.Windows.Forms.NumericUpDown();
            this.numWidth = new System.Windows.Forms.NumericUpDown();
            this.btnInks = new System.Windows.Forms.Button();
            this.btnImage = new System.Windows.Forms.Button();
            this.chkGrid = new System.Windows.Forms.CheckBox();
            this.cmbOperation = new System.Windows.Forms.ComboBox();
            this.bntDo = new System.Windows.Forms.Button();
            this.lblSizeStatus = new System.Windows.Forms.Label();
            this.dlgLoad = new System.Windows.Forms.OpenFileDialog();
            this.dlgSave = new System.Windows.Forms.SaveFileDialog();
            this.bntRestore = new System.Windows.Forms.Button();
            this.btnMinimun = new System.Windows.Forms.Button();
            System.Windows.Forms.Label lblMode = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblWidth = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblHeight = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblZoom = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblInk = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblColour = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblOperation = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numHeight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numZoom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numWidth)).BeginInit();
            this.SuspendLayout();
            // 
            // lblMode
            // 
            lblMode.AutoSize = true;
            lblMode.Location = new System.Drawing.Point(12, 15);
            lblMode.Name = "lblMode";
            lblMode.Size = new System.Drawing.Size(34, 13);
            lblMode.TabIndex = 0;
            lblMode.Text = "Mode";
            // 
            // lblWidth
            // 
            lblWidth.AutoSize = true;
            lblWidth.Location = new System.Drawing.Point(12, 42);
            lblWidth.Name = "lblWidth";
            lblWidth.Size = new System.Drawing.Size(35, 13);
            lblWidth.TabIndex = 0;
            lblWidth.Text = "Width";
            // 
            // lblHeight
            // 
            lblHeight.AutoSize = true;
            lblHeight.Location = new System.Drawing.Point(12, 69);
            lblHeight.Name = "lblHeight";
            lblHeight.Size = new System.Drawing.Size(38, 13);
            lblHeight.TabIndex = 0;
            lblHeight.Text = "Height";
            // 
            // lblZoom
            // 
            lblZoom.AutoSize = true;
            lblZoom.Location = new System.Drawing.Point(229, 13);
            lblZoom.Name = "lblZoom";
            lblZoom.Size = new System.Drawing.Size(34, 13);
            lblZoom.TabIndex = 0;
            lblZoom.Text = "Zoom";
            // 
            // lblInk
            // 
            lblInk.AutoSize = true;
            lblInk.Location = new System.Drawing.Point(12, 137);
            lblInk.Name = "lblInk";
            lblInk.Size = new System.Drawing.Size(22, 13);
            lblInk.TabIndex = 0;
            lblInk.Text = "Ink";
            // 
            // lblColour
            // 
            lblColour.AutoSize = true;
            lblColour.Location = new System.Drawing.Point(40, 137);
            lblColour.Name = "lblColour";
            lblColour.Size = new System.Drawing.Size(37, 13);
            lblColour.TabIndex = 0;
            lblColour.Text = "Colour";
            // 
            // lblOperation
            // 
            lblOperation.AutoSize = true;
            lblOperation.Location = new System.Drawing.Point(464, 13);
            lblOperation.Name = "lblOperation";
            lblOperation.Size = new System.Drawing.Size(53, 13);
            lblOperation.TabIndex = 0;
            lblOperation.Text = "Operation";
            // 
            // numHeight
            // 
            this.numHeight.Location = new System.Drawing.Point(56, 67);
            this.numHeight.Maximum = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.numHeight.Name = "numHeight";
            this.numHeight.Size = new System.Drawing.Size(42, 20);
            this.numHeight.TabIndex = 0;
            this.numHeight.Value = new decimal(new int[] {
            8,
            0,
            0,
            0});
            this.numHeight.ValueChanged += new System.EventHandler(this.numSize_ValueChanged);
            // 
            // numZoom
            // 
            this.numZoom.Location = new System.Drawing.Point(269, 10);
            this.numZoom.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.numZoom.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numZoom.Name = "numZoom";
            this.numZoom.Size = new System.Drawing.Size(42, 20);
            this.numZoom.TabIndex = 0;
            this.numZoom.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numZoom.ValueChanged += new System.EventHandler(this.numZoom_ValueChanged);
            // 
            // numMode
            // 
            this.numMode.Location = new System.Drawing.Point(56, 12);
            this.numMode.Maximum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numMode.Name = "numMode";
            this.numMode.Size = new System.Drawing.Size(42, 20);
            this.numMode.TabIndex = 0;
            this.numMode.ValueChanged += new System.EventHandler(this.numMode_ValueChanged);
            // 
            // numWidth
            // 
            this.numWidth.Location = new System.Drawing.Point(56, 40);
            this.numWidth.Maximum = new decimal(new int[] {
            160,
            0,
            0,
            0});
            this.numWidth.Name = "numWidth";
            this.numWidth.Size = new System.Drawing.Size(42, 20);
            this.numWidth.TabIndex = 0;
            this.numWidth.Value = new decimal(new int[] {
            8,
            0,
            0,
            0});
            this.numWidth.ValueChanged += new System.EventHandler(this.numSize_ValueChanged);
            // 
            // btnInks
            // 
            this.btnInks.Location = new System.Drawing.Point(12, 596);
            this.btnInks.Name = "btnInks";
            this.btnInks.Size = new System.Drawing.Size(107, 23);
            this.btnInks.TabIndex = 0;
            this.btnInks.Text = "Inks to clipboard";
            this.btnInks.UseVisualStyleBackColor = true;
            this.btnInks.Click += new System.EventHandler(this.btnInks_Click);
            // 
            // btnImage
            // 
            this.btnImage.Location = new System.Drawing.Point(12, 625);
            this.btnImage.Name = "btnImage";
            this.btnImage.Size = new System.Drawing.Size(107, 23);
            this.btnImage.TabIndex = 13;
            this.btnImage.Text = "Image to clipboard";
            this.btnImage.UseVisualStyleBackColor = true;
            this.btnImage.Click += new System.EventHandler(this.btnImage_Click);
            // 
            // chkGrid
            // 
            this.chkGrid.AutoSize = true;
            this.chkGrid.Location = new System.Drawing.Point(155, 13);
            this.chkGrid.Name = "chkGrid";
            this.chkGrid.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.chkGrid.Size = new System.Drawing.Size(45, 17);
            this.chkGrid.TabIndex = 0;
            this.chkGrid.Text = "Grid";
            this.chkGrid.UseVisualStyleBackColor = true;
            this.chkGrid.CheckedChanged += new System.EventHandler(this.numSize_ValueChanged);
            // 
            // cmbOperation
            // 
            this.cmbOperation.FormattingEnabled = true;
            this.cmbOperation.Items.AddRange(new object[] {
            "Load",
            "Save",
            "Erase",
            "Move left",
            "Move right",
            "Move up",
            "Move down",
            "Mirror left-right",
            "Mirror up-down",
            "Rotate left",
            "Rotate right"});
            this.cmbOperation.Location = new System.Drawing.Point(523, 10);
            this.cmbOperation.Name = "cmbOperation";
            this.cmbOperation.Size = new System.Drawing.Size(174, 21);
            this.cmbOperation.TabIndex = 0;
            // 
            // bntDo
            // 
            this.bntDo.Location = new System.Drawing.Point(703, 10);
            this.bntDo.Name = "bntDo";
            this.bntDo.Size = new System.Drawing.Size(33, 20);
            this.bntDo.TabIndex = 0;
            this.bntDo.Text = "Do";
            this.bntDo.UseVisualStyleBackColor = true;
            this.bntDo.Click += new System.EventHandler(this.bntDo_Click);
            // 
            // lblSizeStatus
            // 
            this.lblSizeStatus.AutoSize = true;
            this.lblSizeStatus.Location = new System.Drawing.Point(12, 99);
            this.lblSizeStatus.Name = "lblSizeStatus";
            this.lblSizeStatus.Size = new System.Drawing.Size(0, 13);
            this.lblSizeStatus.TabIndex = 14;
            // 
            // dlgLoad
            // 
            this.dlgLoad.Filter = "All files|*.*";
            this.dlgLoad.Title = "Load file";
            // 
            // dlgSave
            // 
            this.dlgSave.Filter = "All files|*.*";
            this.dlgSave.Title = "Save file";
            // 
            // bntRestore
            // 
            this.bntRestore.Location = new System.Drawing.Point(372, 10);
            this.bntRestore.Name = "bntRestore";
            this.bntRestore.Size = new System.Drawing.Size(57, 20);
            this.bntRestore.TabIndex = 15;
            this.bntRestore.Text = "Restore";
            this.bntRestore.UseVisualStyleBackColor = true;
            this.bntRestore.Click += new System.EventHandler(this.bntRestore_Click);
            // 
            // btnMinimun
            // 
            this.btnMinimun.Location = new System.Drawing.Point(314, 10);
            this.btnMinimun.Name = "btnMinimun";
            this.btnMinimun.Size = new System.Drawing.Size(57, 20);
            this.btnMinimun.TabIndex = 0;
            this.btnMinimun.Text = "Minimum";
            this.btnMinimun.UseVisualStyleBackColor = true;
            this.btnMinimun.Click += new System.EventHandler(this.btnMinimun_Click);
            // 
            // ImgEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(884, 667);
            this.Controls.Add(this.btnMinimun);
            this.Controls.Add(this.bntRestore);
            this.Controls.Add(this.lblSizeStatus);
            this.Controls.Add(this.bntDo);
            this.Controls.Add(lblOperation);
            this.Controls.Add(this.cmbOperation);
            this.Controls.Add(this.chkGrid);
            this.Controls.Add(this.btnImage);
            this.Controls.Add(this.btnInks);
            this.Controls.Add(this.numWidth);
            this.Controls.Add(this.numMode);
            this.Controls.Add(this.numZoom);
            this.Controls.Add(this.numHeight);
            this.Controls.Add(lblColour);
            this.Controls.Add(lblInk);
            this.Controls.Add(lblZoom);
            this.Controls.Add(lblHeight);
            this.Controls.Add(lblWidth);
            this.Controls.Add(lblMode);
            this.MinimumSize = new System.Drawing.Size(892, 694);
            this.Name = "ImgEdit";
            this.Text = "Image editor for SprUtilCPC";
            this.Load += new System.EventHandler(this.ImgEdit_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numHeight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numZoom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMode)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numWidth)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
	}
}
