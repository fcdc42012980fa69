/*
 * Runs a WPF window that keeps a return-address list and two recipient groups, lets the user place
 * addresses into four sticker slots, and prints the filled slots one, two or four to a page. The
 * constructor loads the lists from XML files in an application-data folder before the controls are
 * built, and Window_Closing writes them back and saves the settings. The menu handlers can instead
 * refill the lists from folders of .txt files, one address per file. Each recipient group keeps a
 * header entry at index 0 that the handlers treat as "nothing picked". Printing goes through a
 * WinForms print dialog and preview, then pdoc_PrintPage, which hands each filled slot to a
 * per-layout drawing routine.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using WMessageBox = System.Windows.Forms.MessageBox;


namespace IxteTix
{
    /// <summary>
    /// Sticker layout per sheet; natisniNalepke picks the page orientation from it and
    /// pdoc_PrintPage picks slot positions and the drawing routine.
    /// </summary>
    public enum POSTAVITEV
    {
        /// <summary>
        /// The implicit values 0, 1 and 2 index the radio-button and preview arrays in the
        /// constructor and are what ZadnjaPostavitev stores, so inserting or reordering members
        /// shifts both.
        /// </summary>
        One, Two, Four
    };
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Order matters: the paths are built and the folder created before loadFromFile reads from
        /// it, loadFromFile replaces the collection fields before InitializeComponent, and the
        /// combo-box and radio-button state is applied only after InitializeComponent has created
        /// those controls.
        /// </summary>
        public MainWindow()
        {
            // Exposed through the Ver property; ToString gives all four version parts, for example
            // 1.2.0.0.
            ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // Each list starts empty so the window has collections even with no saved XML;
            // loadFromFile swaps in new instances for the files it finds.
            posiljatelji = new ObservableCollection<Address>();
            prejemnikiA = new ObservableCollection<Address>();
            prejemnikiB = new ObservableCollection<Address>();
            nalepke = new ObservableCollection<Nalepka>();

            // Application-data subfolder that holds the three XML lists and copied logo files;
            // CreateDirectory also creates the intermediate folder when neither exists.
            sfolder = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "DORBETOR");
            sfolder = Path.Combine(sfolder, "A4 envelope sticker printing");
            if (Directory.Exists(sfolder) != true) {
                Directory.CreateDirectory(sfolder);
            }

            // Fixed names, so saveToFile overwrites the same three files that loadFromFile reads.
            sender_file = Path.Combine(sfolder, "sender.xml");
            groupA_file = Path.Combine(sfolder, "groupA.xml");
            groupB_file = Path.Combine(sfolder, "groupB.xml");


            this.loadFromFile();


            InitializeComponent();
           // Index 0 of each group list is its header entry, so no group recipient starts picked;
           // Nalepka_MouseLeftButtonUp and bt_Remove_Click treat index 0 as "none".
           cbPrejemnikiB.SelectedIndex = 0;
            cbPrejemnikiA.SelectedIndex = 0;

            // There are always four slots, numbered 1 to 4, whatever the layout; the Two and One
            // layouts print only the first two or the first one.
            for (int i = 0; i < 4; ++i)
                nalepke.Add(new Nalepka(i + 1));

            RadioButton[] gumbi = { rb_1, rb_2, rb_4 };
            ItemsControl[] postav = { graf_post1, graf_post2, graf_post4 };
            // The stored index picks both the radio button and the preview grid from arrays
            // ordered One, Two, Four, so it must match the enum order; RadioButton_Click stores the
            // enum value of the layout it picks.
            postavitev = (POSTAVITEV)Properties.Settings.Default.ZadnjaPostavitev;
            gumbi[(int)postavitev].IsChecked = true;
            // Only the saved layout's preview is made visible here; the other two are left as they
            // are, unlike RadioButton_Click, which hides them.
            postav[(int)postavitev].Visibility = Visibility.Visible;

            // Any exception from applying the stored return-address index is swallowed, so startup
            // goes on with whatever selection the combo box already has.
            try {
                cbPosiljatelji.SelectedIndex = Properties.Settings.Default.ZadniPosiljateljIndex;
            }
            catch {

            }
        }
        /// <summary>
        /// The default Four is overwritten in the constructor by the saved layout, so it only holds
        /// before that point.
        /// </summary>
        public POSTAVITEV postavitev = POSTAVITEV.Four;

        /// <summary>
        /// These properties return whichever instance the fields hold when read; loadFromFile
        /// replaces the sender and group instances, while the menu handlers only clear and refill
        /// them.
        /// </summary>
        public ObservableCollection<Address> Posiljatelji { get { return posiljatelji; } }
        public ObservableCollection<Address> PrejemnikiA { get { return prejemnikiA; } }
        public ObservableCollection<Address> PrejemnikiB { get { return prejemnikiB; } }
        public ObservableCollection<Nalepka> Nalepke { get { return nalepke; } }
        /// <summary>
        /// Setting this changes only the field; RadioButton_Click also switches the preview grid
        /// and stores the choice in the settings.
        /// </summary>
        public POSTAVITEV Postavitev { get { return postavitev; } set { postavitev = value; } }

        public string Ver { get { return ver; } set { ver = value; } }


        /// <summary>
        /// Builds a fresh PrintDocument on each call, so pdoc_PrintPage is subscribed exactly once
        /// per job, then shows the print dialog, then a preview, and prints only when both return
        /// OK.
        /// </summary>
        private void natisniNalepke()
        {
            System.Windows.Forms.PrintDialog printDialog = new System.Windows.Forms.PrintDialog();
            pdoc = new PrintDocument();
            PrinterSettings settings = new PrinterSettings();
            // PaperSize takes hundredths of an inch, so 830 by 1170 is about 8.3 by 11.7 inches.
            PaperSize ps = new PaperSize("Custom", 830, 1170);
            printDialog.Document = pdoc;
            printDialog.Document.DefaultPageSettings.PaperSize = ps;
            // Four and One print in landscape and Two in portrait; pdoc_PrintPage splits the page
            // bounds into halves to match.
            if (postavitev == POSTAVITEV.Four || postavitev == POSTAVITEV.One)
                printDialog.Document.DefaultPageSettings.Landscape = true;
            else
                printDialog.Document.DefaultPageSettings.Landscape = false;
            pdoc.DefaultPageSettings.PaperSize.Height = 830;
            pdoc.DefaultPageSettings.PaperSize.Width = 1170;

            pdoc.PrintPage += new PrintPageEventHandler(pdoc_PrintPage);
            if (printDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                // The preview renders its pages through the same pdoc_PrintPage handler that the
                // real print uses.
                System.Windows.Forms.PrintPreviewDialog ppd = new System.Windows.Forms.PrintPreviewDialog() {
                    Name = "Print preview",
                    Document = pdoc,
                    MinimumSize = new System.Drawing.Size(700, 500),
                };
                ppd.FindForm().StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                if (ppd.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    // Print raises PrintPage again, so the page is drawn a second time, now for
                    // the printer.
                    pdoc.Print();
                }
            }
        }

        /// <summary>
        /// Draws a single page, since HasMorePages is never set to true. Positions come from the
        /// layout and each slot's Num; a slot whose address text is empty is skipped but still
        /// counted, so its position stays blank.
        /// </summary>
        private void pdoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Margin of 0.018 times the graphics resolution, truncated: at 600 dpi, 0.018 × 600 =
            // 10.8 gives 10.
            int grd_x = (int)(0.018 * e.Graphics.DpiX);
            int grd_y = (int)(0.018 * e.Graphics.DpiY);

            int x = 0;
            int y = 0;

            int cnt = 0;
            if (this.postavitev == POSTAVITEV.Four) {
                foreach (Nalepka nal in this.nalepke) {
                    // Four-up quadrants: slot 2 top-left, slot 4 top-right, slot 1 bottom-left,
                    // slot 3 bottom-right, offset by half the page width and height.
                    switch (nal.Num) {
                        case 1:
                            x = grd_x;
                            y = grd_y + e.PageBounds.Height / 2;
                            break;
                        case 2:
                            x = grd_x;
                            y = grd_y;
                            break;
                        case 3:
                            x = grd_x + e.PageBounds.Width / 2;
                            y = grd_y + e.PageBounds.Height / 2;
                            break;
                        case 4:
                            x = grd_x + e.PageBounds.Width / 2;
                            y = grd_y;
                            break;
                    }

                    if (nal.NSL.Value.Length > 0)
                        izrisiEnoNalepkoX4(nal, e, x, y);
                    cnt++;
                }
            }
            else if (this.postavitev == POSTAVITEV.Two) {
                foreach (Nalepka nal in this.nalepke) {
                    // Only the first two slots in the collection print: slot 1 in the top half and
                    // slot 2 in the bottom half.
                    if (cnt >= 2) break;
                    switch (nal.Num) {
                        case 1:
                            x = grd_x;
                            y = grd_y;
                            break;
                        case 2:
                            x = grd_x;
                            y = grd_y + e.PageBounds.Height / 2;
                            break;
                    }

                    if (nal.NSL.Value.Length > 0)
                        izrisiEnoNalepkoX2(nal, e, x, y);
                    cnt++;
                }
            }
            else if (this.postavitev == POSTAVITEV.One) {
                foreach (Nalepka nal in this.nalepke) {
                    // Only the first slot prints, at the margin in the top-left corner.
                    if (cnt >= 1) break;

                    if (nal.Num == 1) {
                        x = grd_x;
                        y = grd_y;
                    }

                    if (nal.NSL.Value.Length > 0)
                        izrisiEnoNalepkoX1(nal, e, x, y);
                    cnt++;
                }
            }

        }

        /// <summary>
        /// Draws one quarter-page sticker with (x, y) as its top-left corner: an optional logo, the
        /// return address below it, the bold recipient address and the italic note.
        /// izrisiEnoNalepkoX2 and izrisiEnoNalepkoX1 repeat these steps with other defaults and
        /// offsets, so a change to one layout usually needs the same change in the other two.
        /// </summary>
        private void izrisiEnoNalepkoX4(Nalepka nal, PrintPageEventArgs e, int x, int y)
        {
            Graphics gc = e.Graphics;

            string logoPath = Properties.Settings.Default.LogoImage;
            // An empty or missing LogoImage path falls back to print_logo.bmp in the
            // TweakingEnvelopePath folder; when neither file exists no logo is drawn and
            // img_height stays 0.
            if (logoPath.Length <= 0 || System.IO.File.Exists(logoPath) == false) {
                logoPath = Path.Combine(Properties.Settings.Default.TweakingEnvelopePath, "print_logo.bmp");
            }

            int img_height = 0;
            if (System.IO.File.Exists(logoPath)) {

                System.Drawing.Image logoImage = System.Drawing.Image.FromFile(logoPath);

                float img_height_goal = 40;
                // TryParse sets its out value to 0 on failure, which is why the default is
                // assigned again. The width scales by the same factor as the height: a 200×100
                // logo with a target of 40 gets a scale of 0.4 and is drawn 80×40.
                if (!float.TryParse(Properties.Settings.Default.LogoSizeX4, out img_height_goal)) img_height_goal = 40;
                float scale_f = img_height_goal / logoImage.Height;

                gc.DrawImage(logoImage, x, y, logoImage.Width * scale_f, img_height_goal);
                // Disposing right after drawing releases the lock that Image.FromFile keeps on the
                // logo file.
                logoImage.Dispose();
                // The return address starts just below the logo, or at y when there is none.
                img_height += (int)img_height_goal;

            }

            int font_size = 8;
            // The return address is tb1's text at print time, not a value stored in the slot, so
            // every sticker on the page carries the same one.
            if (!int.TryParse(Properties.Settings.Default.FontSizeReturnAddressX4, out font_size)) font_size = 8;
            gc.DrawString(tb1.Text, new Font("Lucida Sans Unicode", font_size), new SolidBrush(System.Drawing.Color.Black), x, y + img_height);

            int font_size2 = 16;
            if (!int.TryParse(Properties.Settings.Default.FontSizeAddressX4, out font_size2)) font_size2 = 16;
            Font drawFont = new Font("Lucida Sans Unicode", font_size2, System.Drawing.FontStyle.Bold);
            // Width of the widest address line, used to decide whether the address has to shift
            // left.
            float napis = izmeriNajdaljsoVrstico(nal.NSL.Value, e.Graphics, drawFont);
            // line_start is the top of the address, 0.264 × DpiY below y; line_end is its default
            // left offset from x, 0.285 × DpiX.
            int 
                line_start = y + (int)(0.264 * e.Graphics.DpiY),
                line_end = (int)(0.285 * e.Graphics.DpiX);
            int default_x = x + line_end;

            int drawRightCap = (int)(0.035 * e.Graphics.DpiX);
            // When the widest address line does not fit the space left of the right cap, the text
            // is moved left so that its right edge stays put, as in the two-up and one-up routines.
            if (napis > line_end - drawRightCap) {
                // Worked case at DpiX 100: line_end is 28 and drawRightCap 3, so a 40-wide address
                // exceeds 25 and default_x moves left by 40 − 28 + 3 = 15, to x + 13.
                default_x -= ((int)napis - line_end + drawRightCap);
            }

            gc.DrawString(nal.NSL.Value, drawFont, new SolidBrush(System.Drawing.Color.Black), default_x, line_start);

            // The note sits at a fixed 0.590 × DpiY below y, however many lines the address has.
            int napomba_start = y + (int)(0.590 * e.Graphics.DpiY);
            int fnt_napomba = 8;
            if (!int.TryParse(Properties.Settings.Default.FontSizeBottomX4, out fnt_napomba)) fnt_napomba = 8;
            gc.DrawString(nal.Opomba, new Font("Lucida Sans Unicode", fnt_napomba, System.Drawing.FontStyle.Italic), new SolidBrush(System.Drawing.Color.Black), x, napomba_start);

        }

        /// <summary>
        /// Half-page version of the izrisiEnoNalepkoX4 steps, with defaults of 46 for the logo
        /// height and 8 and 18 for the return-address and address fonts, and offsets of 0.4, 0.613
        /// and 0.89 times the resolution.
        /// </summary>
        private void izrisiEnoNalepkoX2(Nalepka nal, PrintPageEventArgs e, int x, int y)
        {

            Graphics gc = e.Graphics;
            string logoPath = Properties.Settings.Default.LogoImage;
            if (logoPath.Length <= 0 || System.IO.File.Exists(logoPath) == false) {
                logoPath = Path.Combine(Properties.Settings.Default.TweakingEnvelopePath, "print_logo.bmp");
            }

            int img_height = 0;
            if (System.IO.File.Exists(logoPath)) {

                System.Drawing.Image logoImage = System.Drawing.Image.FromFile(logoPath);

                float img_height_goal = 46;
                if (!float.TryParse(Properties.Settings.Default.LogoSizeX2, out img_height_goal)) img_height_goal = 46;
                float scale_f = img_height_goal / logoImage.Height;

                gc.DrawImage(logoImage, x, y, logoImage.Width * scale_f, img_height_goal);
                logoImage.Dispose();
                img_height += (int)img_height_goal;

            }

            int font_size = 8;
            if (!int.TryParse(Properties.Settings.Default.FontSizeReturnAddressX2, out font_size)) font_size = 8;
            gc.DrawString(tb1.Text, new Font("Lucida Sans Unicode", font_size), new SolidBrush(System.Drawing.Color.Black), x, y + img_height);

            int font_size2 = 18;
            if (!int.TryParse(Properties.Settings.Default.FontSizeAddressX2, out font_size2)) font_size2 = 18;
            Font drawFont = new Font("Lucida Sans Unicode", font_size2, System.Drawing.FontStyle.Bold);
            float napis = izmeriNajdaljsoVrstico(nal.NSL.Value, e.Graphics, drawFont);
            int line_start = y + (int)(0.4 * e.Graphics.DpiY);
            int line_end = (int)(0.613 * e.Graphics.DpiX);
            int default_x = x + line_end;

            int drawRightCap = (int)(0.035 * e.Graphics.DpiX);
            // Same left shift as the four-up routine: at DpiX 100, line_end is 61 and the cap 3,
            // so a 70-wide address moves left by 70 − 61 + 3 = 12.
            if (napis > line_end - drawRightCap) {
                default_x -= ((int)napis - line_end + drawRightCap);
            }

            gc.DrawString(nal.NSL.Value, drawFont, new SolidBrush(System.Drawing.Color.Black), default_x, line_start);


            int napomba_start = y + (int)(0.89 * e.Graphics.DpiY);
            int fnt_napomba = 8;
            if (!int.TryParse(Properties.Settings.Default.FontSizeBottomX2, out fnt_napomba)) fnt_napomba = 8;
            gc.DrawString(nal.Opomba, new Font("Lucida Sans Unicode", fnt_napomba, System.Drawing.FontStyle.Italic), new SolidBrush(System.Drawing.Color.Black), x, napomba_start);
        }

        /// <summary>
        /// Full-page version of the same steps, with defaults of 60 for the logo height and 10 and
        /// 24 for the fonts, and offsets of 0.6, 0.913 and 1.25 times the resolution; the note font
        /// default stays 8 as in the other layouts.
        /// </summary>
        private void izrisiEnoNalepkoX1(Nalepka nal, PrintPageEventArgs e, int x, int y)
        {
            Graphics gc = e.Graphics;
            string logoPath = Properties.Settings.Default.LogoImage;
            if (logoPath.Length <= 0 || System.IO.File.Exists(logoPath) == false) {
                logoPath = Path.Combine(Properties.Settings.Default.TweakingEnvelopePath, "print_logo.bmp");
            }

            int img_height = 0;
            if (System.IO.File.Exists(logoPath)) {

                System.Drawing.Image logoImage = System.Drawing.Image.FromFile(logoPath);

                float img_height_goal = 60;
                if (!float.TryParse(Properties.Settings.Default.LogoSizeX1, out img_height_goal)) img_height_goal = 60;
                float scale_f = img_height_goal / logoImage.Height;

                gc.DrawImage(logoImage, x, y, logoImage.Width * scale_f, img_height_goal);
                logoImage.Dispose();
                img_height += (int)img_height_goal;

            }

            int font_size = 10;
            if (!int.TryParse(Properties.Settings.Default.FontSizeReturnAddressX1, out font_size)) font_size = 10;
            gc.DrawString(tb1.Text, new Font("Lucida Sans Unicode", font_size), new SolidBrush(System.Drawing.Color.Black), x, y + img_height);

            int font_size2 = 24;
            if (!int.TryParse(Properties.Settings.Default.FontSizeAddressX1, out font_size2)) font_size2 = 24;
            Font drawFont = new Font("Lucida Sans Unicode", font_size2, System.Drawing.FontStyle.Bold);
            float napis = izmeriNajdaljsoVrstico(nal.NSL.Value, e.Graphics, drawFont);
            int line_start = y + (int)(0.6 * e.Graphics.DpiY);
            int line_end = (int)(0.913 * e.Graphics.DpiX);
            int default_x = x + line_end;

            int drawRightCap = (int)(0.035 * e.Graphics.DpiX);
            if (napis > line_end - drawRightCap) {
                default_x -= ((int)napis - line_end + drawRightCap);
            }

            gc.DrawString(nal.NSL.Value, drawFont, new SolidBrush(System.Drawing.Color.Black), default_x, line_start);


            int napomba_start = y + (int)(1.25 * e.Graphics.DpiY);
            int fnt_napomba = 8;
            if (!int.TryParse(Properties.Settings.Default.FontSizeBottomX1, out fnt_napomba)) fnt_napomba = 8;
            gc.DrawString(nal.Opomba, new Font("Lucida Sans Unicode", fnt_napomba, System.Drawing.FontStyle.Italic), new SolidBrush(System.Drawing.Color.Black), x, napomba_start);
        }

        /// <summary>
        /// Splits the address on Environment.NewLine, measures each line with the page's Graphics
        /// and the given font, and returns the largest width, or 0 when no line measures wider than
        /// 0.
        /// </summary>
        private float izmeriNajdaljsoVrstico(string naslov, Graphics g, Font font)
        {
            float najdaljsaVrstica = 0;
            string[] vrstice = naslov.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            foreach (string vrstica in vrstice)
            {
                SizeF msr = g.MeasureString(vrstica, font);
                if (msr.Width > najdaljsaVrstica) {
                    najdaljsaVrstica = msr.Width;
                }
            }
            return najdaljsaVrstica;
        }



        // Vsem nalepkam odstrani izbiro
        private void ClearSelection()
        {
            // Only the flag changes; each slot raises PropertyChanged for Izbrana, so anything
            // bound to it updates.
            foreach (var nal in nalepke) {
                nal.Izbrana = false;
            }
        }





        /// <summary>
        /// Tells naloziNaslove which of the three lists to append to.
        /// </summary>
        private enum TipNaslova { NaslPosiljatelj, NaslPrejemnikA, NaslPrejemnikB }

        /// <summary>
        /// Adds one Address per .txt file directly in the folder: the file name without extension
        /// becomes Desc and the whole text becomes Value. It never clears the list, so callers
        /// clear it when they want a reload, and files are added in the order
        /// Directory.EnumerateFiles yields them, unsorted.
        /// </summary>
        private void naloziNaslove(string folderPath, TipNaslova tip)
        {

            foreach (string inputText in Directory.EnumerateFiles(folderPath, "*.txt"))
            {
                var desc = Path.GetFileNameWithoutExtension(inputText);
                var value = File.ReadAllText(inputText);
                // Each run of \r\n\n becomes one NewLine: "A\r\n\nB" turns into "A\r\nB", and so
                // does "A\r\n\n\r\n\nB".
                value = System.Text.RegularExpressions.Regex.Replace(value, @"(\r\n\n){1,}", Environment.NewLine);

                switch (tip)
                {
                    case TipNaslova.NaslPosiljatelj:
                        posiljatelji.Add(new Address(desc, value));
                        break;
                    case TipNaslova.NaslPrejemnikA:
                        prejemnikiA.Add(new Address(desc, value));
                        break;
                    case TipNaslova.NaslPrejemnikB:
                        prejemnikiB.Add(new Address(desc, value));
                        break;
                }
            }
        }       

        /// <summary>
        /// Replaces the return-address list with the .txt files of a chosen folder; cancelling or
        /// an empty path leaves the list as it is.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                var result = dialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.SelectedPath))
                {
                    this.posiljatelji.Clear();
                    this.naloziNaslove(dialog.SelectedPath, TipNaslova.NaslPosiljatelj);
                }
            }
        }

        /// <summary>
        /// Replaces group A from a chosen folder; the header named by GroupNameA is added first so
        /// it lands at index 0, which the other handlers read as "no recipient".
        /// </summary>
        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                var result = dialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.SelectedPath))
                {
                    this.prejemnikiA.Clear();

                    this.prejemnikiA.Add(new Address(Properties.Settings.Default.GroupNameA, ""));
                    this.naloziNaslove(dialog.SelectedPath, TipNaslova.NaslPrejemnikA);
                }
            }
        }

        /// <summary>
        /// Same as MenuItem_Click_1, for group B and GroupNameB.
        /// </summary>
        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                var result = dialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.SelectedPath))
                {
                    this.prejemnikiB.Clear();

                    this.prejemnikiB.Add(new Address(Properties.Settings.Default.GroupNameB, ""));
                    this.naloziNaslove(dialog.SelectedPath, TipNaslova.NaslPrejemnikB);
                }
            }
        }
        /// <summary>
        /// Reads each list from its XML file when that file exists. Element 0 is put back in front
        /// and the rest is sorted by Desc, so a saved [header, Zed, Alpha] loads as [header, Alpha,
        /// Zed]. For each group, element 0 is renamed to the current group-name setting, and a
        /// group with no file or an empty one gets a new header, so both groups always start with
        /// one.
        /// </summary>
        private void loadFromFile()
        {
            var serializer = new XmlSerializer(typeof(ObservableCollection<Address>));
            if (File.Exists(sender_file)) {
                FileStream readFileStream = new FileStream(sender_file, FileMode.Open);
                var fileDeserialization = (ObservableCollection<Address>)serializer.Deserialize(readFileStream);
                readFileStream.Close();
                // The sender list is read the same way, but its element 0 is never renamed and
                // none is added when the list is empty; OrderBy uses the culture-sensitive default
                // string comparer.
                this.posiljatelji = new ObservableCollection<Address>(fileDeserialization.Skip(1).OrderBy(o => o.Desc));
                if (fileDeserialization.Count > 0) {
                    this.posiljatelji.Insert(0, fileDeserialization.ElementAt(0));
                }
            }

            if (File.Exists(groupA_file)) {
                FileStream readFileStream = new FileStream(groupA_file, FileMode.Open);
                var fileDeserialization = (ObservableCollection<Address>)serializer.Deserialize(readFileStream);
                readFileStream.Close();
                this.prejemnikiA = new ObservableCollection<Address>(fileDeserialization.Skip(1).OrderBy(o => o.Desc));
                if (fileDeserialization.Count > 0) {
                    this.prejemnikiA.Insert(0, fileDeserialization.ElementAt(0));
                    if (this.prejemnikiA.ElementAt(0).Desc != Properties.Settings.Default.GroupNameA)
                        this.prejemnikiA.ElementAt(0).Desc = Properties.Settings.Default.GroupNameA;
                }
            }
            if (this.prejemnikiA.Count == 0) this.prejemnikiA.Insert(0, new Address(Properties.Settings.Default.GroupNameA, ""));

            if (File.Exists(groupB_file)) {
                FileStream readFileStream = new FileStream(groupB_file, FileMode.Open);
                var fileDeserialization = (ObservableCollection<Address>)serializer.Deserialize(readFileStream);
                readFileStream.Close();
                this.prejemnikiB = new ObservableCollection<Address>(fileDeserialization.Skip(1).OrderBy(o => o.Desc));
                if (fileDeserialization.Count > 0) {
                    this.prejemnikiB.Insert(0, fileDeserialization.ElementAt(0));
                    if (this.prejemnikiB.ElementAt(0).Desc != Properties.Settings.Default.GroupNameB)
                        this.prejemnikiB.ElementAt(0).Desc = Properties.Settings.Default.GroupNameB;
                }
            }
            if (this.prejemnikiB.Count == 0) this.prejemnikiB.Insert(0, new Address(Properties.Settings.Default.GroupNameB, ""));
        }
        /// <summary>
        /// Writes all three lists, header entries included, over their XML files; element 0 is
        /// written first, which loadFromFile relies on to keep it in front.
        /// </summary>
        private void saveToFile()
        {
            var serializer = new XmlSerializer(typeof(ObservableCollection<Address>));
            TextWriter writeFileStream = new StreamWriter(this.sender_file);
            serializer.Serialize(writeFileStream, this.posiljatelji);
            writeFileStream.Close();

            writeFileStream = new StreamWriter(this.groupA_file);
            serializer.Serialize(writeFileStream, this.prejemnikiA);
            writeFileStream.Close();

            writeFileStream = new StreamWriter(this.groupB_file);
            serializer.Serialize(writeFileStream, this.prejemnikiB);
            writeFileStream.Close();
        }

        /// <summary>
        /// One named address: Desc is its name and Value is the multi-line text that gets printed.
        /// XmlSerializer needs the public parameterless constructor and round-trips the read-write
        /// properties Desc and Value.
        /// </summary>
        [Serializable]
        public class Address : INotifyPropertyChanged, IComparable
        {
            private string _opis = "";
            private string _naslov = "";

            public Address(string opis, string naslov)
            {
                _opis = opis;
                _naslov = naslov;
            }

            public Address()
            {

            }

            public string Desc
            {
                get
                {
                    return _opis;
                }
                set
                {
                    _opis = value;
                    NotifyPropertyChanged("Desc");
                }
            }

            public string Value
            {
                get
                {
                    return _naslov;
                }
                set
                {
                    _naslov = value;
                    NotifyPropertyChanged("Value");
                }
            }

            /// <summary>
            /// Orders by Desc with String.Compare, which is culture-sensitive and puts null first;
            /// the cast throws InvalidCastException for anything that is not an Address.
            /// </summary>
            public int CompareTo(object o)
            {
                Address a2 = (Address)o;
                return String.Compare(this.Desc, a2.Desc);
            }

            /// <summary>
            /// Keeps subscribers out of binary serialization, which Serializable allows;
            /// XmlSerializer does not write events in any case.
            /// </summary>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            public void NotifyPropertyChanged(string propName)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// One sticker slot: its fixed number, a selection flag, the assigned address and a note.
        /// Barva is derived from the address, and every setter raises PropertyChanged so the
        /// preview can follow.
        /// </summary>
        public class Nalepka : INotifyPropertyChanged
        {
            private bool _izbrana;
            private int _num;
            /// <summary>
            /// Gray until an address with a non-empty Desc is assigned.
            /// </summary>
            private String _barva = "Gray";
            /// <summary>
            /// Starts as an empty Address rather than null, so NSL.Desc and NSL.Value can be read
            /// before anything is assigned; Desc == "" is how the handlers recognise an empty slot.
            /// </summary>
            private Address _naslov = new Address("", "");
            private String _opomba = "";

            public event PropertyChangedEventHandler PropertyChanged;
            public Nalepka(int num)
            {
                _num = num;
            }

            public Address NSL
            {
                get
                {
                    return _naslov;
                }

                // Barva has no setter, so it is recomputed here and its change is raised before
                // NSL's.
                set
                {
                    _naslov = value;
                    if (_naslov.Desc != "") {
                        _barva = "Blue";
                    }
                    else {
                        _barva = "Gray";
                    }
                    NotifyPropertyChanged("Barva");
                    NotifyPropertyChanged("NSL");
                }
            }

            public string Barva
            {
                get
                {
                    return _barva;
                }
            }

            public bool Izbrana
            {
                get
                {
                    return _izbrana;
                }

                set
                {
                    _izbrana = value;
                    NotifyPropertyChanged("Izbrana");
                }
            }

            /// <summary>
            /// Set only by the constructor; the window's loop gives 1 to 4, and pdoc_PrintPage maps
            /// these numbers to page positions.
            /// </summary>
            public int Num
            {
                get
                {
                    return _num;
                }
            }

            public string Opomba
            {
                get
                {
                    return _opomba;
                }

                set
                {
                    _opomba = value;
                    NotifyPropertyChanged("Opomba");
                }
            }

            public void NotifyPropertyChanged(string propName)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }



        /// <summary>
        /// Fields behind the properties above; loadFromFile assigns new instances to the first
        /// three.
        /// </summary>
        public ObservableCollection<Address> posiljatelji;
        public ObservableCollection<Address> prejemnikiA;
        public ObservableCollection<Address> prejemnikiB;
        public ObservableCollection<Nalepka> nalepke;
        /// <summary>
        /// Recreated by each natisniNalepke call.
        /// </summary>
        private PrintDocument pdoc = null;

        /// <summary>
        /// Set in the constructor; Button_Click_1 also copies logo files into it.
        /// </summary>
        private string sfolder = "";
        private string sender_file = "";
        private string groupA_file = "";
        private string groupB_file = "";
        private string ver = "";

        /// <summary>
        /// Fills the lists from an address book under the TweakingEnvelopePath setting: .txt files
        /// in AddressBook/Return go to the return-address list, and the first two subfolders of
        /// AddressBook/Delivery become groups A and B, their names stored as GroupNameA and
        /// GroupNameB and added as headers before the files. It appends without clearing, and with
        /// fewer than two subfolders a group stays empty with no header.
        /// </summary>
        private void LoadFromTweakingCom()
        {

            string posiljatelj_path = Path.Combine(Properties.Settings.Default.TweakingEnvelopePath, "AddressBook", "Return");
            if (Directory.Exists(posiljatelj_path))
                this.naloziNaslove(posiljatelj_path, TipNaslova.NaslPosiljatelj);

            string prejemnik_path = Path.Combine(Properties.Settings.Default.TweakingEnvelopePath, "AddressBook", "Delivery");
            int cnt_groups = 0;
            if (Directory.Exists(prejemnik_path)) {                
                foreach (string subfolder in Directory.EnumerateDirectories(prejemnik_path)) {
                    string desc = Path.GetFileName(subfolder);
                    if (cnt_groups == 0) {
                        // The group name is changed in memory here and reaches disk with a later
                        // settings save, for example in Window_Closing.
                        Properties.Settings.Default.GroupNameA = desc;
                        this.prejemnikiA.Add(new Address(desc, ""));
                        this.naloziNaslove(subfolder, TipNaslova.NaslPrejemnikA);
                    }
                    if (cnt_groups == 1) {
                        Properties.Settings.Default.GroupNameB = desc;
                        this.prejemnikiB.Add(new Address(desc, ""));
                        this.naloziNaslove(subfolder, TipNaslova.NaslPrejemnikB);
                    }
                    ++cnt_groups;
                    if (cnt_groups == 2)
                        break;
                }
            }
        }

        /// <summary>
        /// Stores the chosen folder as TweakingEnvelopePath and saves the settings at once, then
        /// empties all three lists before reloading, because LoadFromTweakingCom only appends.
        /// </summary>
        private void MenuItem_Click_3(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                var result = dialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.SelectedPath))
                {
                    Properties.Settings.Default.TweakingEnvelopePath = dialog.SelectedPath;
                    Properties.Settings.Default.Save();
                    posiljatelji.Clear();
                    prejemnikiA.Clear();
                    prejemnikiB.Clear();

                    this.LoadFromTweakingCom();
                }
            }
        }

        /// <summary>
        /// Shows the entry's text in tb2 and keeps the Address itself in Tag, where bt_Remove_Click
        /// finds it.
        /// </summary>
        private void cbPrejemnikiA_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.tb2.Text = (string)cbPrejemnikiA.SelectedValue;
            this.tb2.Tag = cbPrejemnikiA.SelectedItem;
        }
        private void cbPrejemnikiB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.tb2.Text = (string)cbPrejemnikiB.SelectedValue;
            this.tb2.Tag = cbPrejemnikiB.SelectedItem;

        }
        /// <summary>
        /// Resetting group B to its header leaves at most one group with a real selection. That
        /// reset may raise cbPrejemnikiB_SelectionChanged, which writes B's header into tb2, so tb2
        /// is filled from A afterwards.
        /// </summary>
        private void cbPrejemnikiA_DropDownClosed(object sender, EventArgs e)
        {

            this.cbPrejemnikiB.SelectedIndex = 0;
            this.tb2.Text = (string)cbPrejemnikiA.SelectedValue;
            this.tb2.Tag = cbPrejemnikiA.SelectedItem;

        }
        /// <summary>
        /// Mirror of cbPrejemnikiA_DropDownClosed: group A goes back to its header, then tb2 is
        /// filled from B.
        /// </summary>
        private void cbPrejemnikiB_DropDownClosed(object sender, EventArgs e)
        {
            this.cbPrejemnikiA.SelectedIndex = 0;
            this.tb2.Text = (string)cbPrejemnikiB.SelectedValue;
            this.tb2.Tag = cbPrejemnikiB.SelectedItem;
        }



        /// <summary>
        /// SelectedItem is null after the list is cleared, and then tb1 keeps its text. The index
        /// is stored in memory, saved with the other settings, and restored by the constructor.
        /// </summary>
        private void cbPosiljatelji_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.cbPosiljatelji.SelectedItem != null) {
                this.tb1.Text = (string)cbPosiljatelji.SelectedValue;
                this.tb1.Tag = cbPosiljatelji.SelectedItem;
                Properties.Settings.Default.ZadniPosiljateljIndex = cbPosiljatelji.SelectedIndex;
            }
        }

        /// <summary>
        /// Saves the settings and then the XML lists; the stored height is at least 400. Values
        /// changed elsewhere without a Save, such as the layout, the sender index and group names,
        /// are persisted here.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Properties.Settings.Default.ZadnjaOpomba = this.tbOpombe.Text;
            Properties.Settings.Default.FrameHeight = Math.Max(400, (int)this.Height);
            Properties.Settings.Default.Save();

            this.saveToFile();
        }

        /// <summary>
        /// Toggles a slot: an empty one (Desc "") is filled and a filled one is emptied along with
        /// its note. The address comes from group A when its combo box is past the header, else
        /// from group B, else from tb2's free text. The clicked slot becomes the only one marked
        /// selected, even when it is being emptied.
        /// </summary>
        private void Nalepka_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Shapes.Rectangle rect = (System.Windows.Shapes.Rectangle)e.Source;
            Nalepka nal = (Nalepka)rect.Tag;

            this.ClearSelection();
            // A rectangle with no Tag only clears every selection.
            if (nal == null) return;
            nal.Izbrana = true;
            if (cbPrejemnikiA.SelectedItem != null && cbPrejemnikiA.SelectedIndex > 0) {
                if (nal.NSL.Desc == "") {
                    // The slot holds the same Address object as the group list, so setting Value
                    // from tb2 also changes that list entry, and saveToFile later writes the
                    // changed text.
                    nal.NSL = (Address)cbPrejemnikiA.SelectedItem;
                    nal.NSL.Value = this.tb2.Text;
                    nal.Opomba = this.tbOpombe.Text;
                }
                else {
                    nal.NSL = new Address("", "");
                    nal.Opomba = "";
                }
            }
            else if (cbPrejemnikiB.SelectedItem != null && cbPrejemnikiB.SelectedIndex > 0) {
                if (nal.NSL.Desc == "") {
                    nal.NSL = (Address)cbPrejemnikiB.SelectedItem;
                    nal.NSL.Value = this.tb2.Text;
                    nal.Opomba = this.tbOpombe.Text;
                }
                else {
                    nal.NSL = new Address("", "");
                    nal.Opomba = "";
                }
            }
            else {

                if (nal.NSL.Desc == "") {
                    // Free text takes its first line, with the line break trimmed, as Desc; an
                    // empty first line gives "N/A", so Desc is non-empty and the slot counts as
                    // filled.
                    string name = "N/A";
                    string line = this.tb2.GetLineText(0).TrimEnd('\r', '\n');
                    if (line.Length > 0) name = line;
                    else name = "N/A";
                    nal.NSL = new Address(name, this.tb2.Text);
                    nal.Opomba = this.tbOpombe.Text;
                }
                else {
                    nal.NSL = new Address("", "");
                    nal.Opomba = "";
                }
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            natisniNalepke();
        }

        private void MenuItem_Click_4(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Switches the layout, shows only the matching preview grid and stores the choice as the
        /// enum's int value, which the constructor reads back as an array index.
        /// </summary>
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            if (e.Source == this.rb_4) {
                postavitev = POSTAVITEV.Four;
                this.graf_post1.Visibility = System.Windows.Visibility.Hidden;
                this.graf_post2.Visibility = System.Windows.Visibility.Hidden;
                this.graf_post4.Visibility = System.Windows.Visibility.Visible;
                Properties.Settings.Default.ZadnjaPostavitev = (int)POSTAVITEV.Four;
            }
            else if (e.Source == this.rb_2) {
                postavitev = POSTAVITEV.Two;
                this.graf_post1.Visibility = System.Windows.Visibility.Hidden;
                this.graf_post4.Visibility = System.Windows.Visibility.Hidden;
                this.graf_post2.Visibility = System.Windows.Visibility.Visible;
                Properties.Settings.Default.ZadnjaPostavitev = (int)POSTAVITEV.Two;
            }
            else if (e.Source == this.rb_1) {
                postavitev = POSTAVITEV.One;
                this.graf_post4.Visibility = System.Windows.Visibility.Hidden;
                this.graf_post2.Visibility = System.Windows.Visibility.Hidden;
                this.graf_post1.Visibility = System.Windows.Visibility.Visible;
                Properties.Settings.Default.ZadnjaPostavitev = (int)POSTAVITEV.One;
            }

        }

        /// <summary>
        /// Only shows the settings panel; ZapriButton_Click hides it and saves.
        /// </summary>
        private void MenuItem_Click_5(object sender, RoutedEventArgs e)
        {
            SettingsBoxScroller.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// After saving, each group header at index 0 is renamed to the current GroupNameA or
        /// GroupNameB, so a name edited in the settings shows in the lists at once, since Desc
        /// raises PropertyChanged.
        /// </summary>
        private void ZapriButton_Click(object sender, RoutedEventArgs e)
        {
            SettingsBoxScroller.Visibility = Visibility.Hidden;
            Properties.Settings.Default.Save();

            if (this.prejemnikiA.Count > 0)
                if (this.prejemnikiA.ElementAt(0).Desc != Properties.Settings.Default.GroupNameA)
                    this.prejemnikiA.ElementAt(0).Desc = Properties.Settings.Default.GroupNameA;
            if (this.prejemnikiB.Count > 0)
                if (this.prejemnikiB.ElementAt(0).Desc != Properties.Settings.Default.GroupNameB)
                    this.prejemnikiB.ElementAt(0).Desc = Properties.Settings.Default.GroupNameB;

        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // Each description|pattern pair is one filter entry; the first entry offers all four
            // image types together.
            dlg.Filter = "Image files|*.jpg;*.jpeg;*.png;*.gif;" +
                         "|JPEG Files (*.jpeg)|*.jpeg" +
                         "|PNG Files (*.png)|*.png" +
                         "|JPG Files (*.jpg)|*.jpg" +
                         "|GIF Files (*.gif)|*.gif";

            var result = dlg.ShowDialog();
            if (result == true) {
                string srcPath = dlg.FileName;
                // The chosen logo is copied into the app data folder, overwriting a file of the
                // same name, so the setting points at that copy; a file already there is used as it
                // is, and a failed copy is reported and leaves the setting unchanged.
                string newPath = Path.Combine(this.sfolder, Path.GetFileName(srcPath) );
                try {
                    // Full paths are compared case-insensitively because File.Copy onto the very
                    // same file fails.
                    if (!string.Equals(Path.GetFullPath(srcPath), Path.GetFullPath(newPath), StringComparison.OrdinalIgnoreCase))
                        File.Copy(srcPath, newPath, true);
                    Properties.Settings.Default.LogoImage = newPath;
                }
                catch (Exception ex) {
                    WMessageBox.Show(ex.Message, "Logo", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
    
        }


        /// <summary>
        /// Opens the name prompt; NewAddressSaveButton_Click builds the address from that name and
        /// tb2's current text.
        /// </summary>
        private void bt_AddNew_Click(object sender, RoutedEventArgs e)
        {
            InputBoxNewAddressDesc.Visibility = Visibility.Visible;
            NewAddressInputTextBox.Text = "New address";
        }

        /// <summary>
        /// Removes the group entry held in tb2.Tag after a Yes answer; No and Cancel both keep it.
        /// Address does not override Equals, so Contains and Remove match that exact object, and
        /// index 0 is never removed, keeping each group's header.
        /// </summary>
        private void bt_Remove_Click(object sender, RoutedEventArgs e)
        {
            if (tb2.Tag == null) return;
            bool del = WMessageBox.Show("Really delete?", "Address removal", System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.Yes;
            if (!del) return;

            if (this.prejemnikiA.Contains(tb2.Tag)) {
                int i = prejemnikiA.IndexOf((Address)tb2.Tag);
                if (i != 0)
                    this.prejemnikiA.Remove((Address)tb2.Tag);
            }
            if (this.prejemnikiB.Contains(tb2.Tag)) {
                int i = prejemnikiB.IndexOf((Address)tb2.Tag);
                if (i != 0)
                    this.prejemnikiB.Remove((Address)tb2.Tag);
            }
        }

        /// <summary>
        /// A blank name returns with the prompt still open. The address is appended to the list
        /// whose radio button is checked and is put in Desc order by loadFromFile on the next
        /// start; with no button checked nothing is added, but the prompt still closes.
        /// </summary>
        private void NewAddressSaveButton_Click(object sender, RoutedEventArgs e)
        {
            string desc = this.NewAddressInputTextBox.Text.Trim();
            if (desc.Length == 0) return;
            string val = this.tb2.Text;
            Address add = new Address(desc, val);
            if (this.rb_return.IsChecked == true) {
                posiljatelji.Add(add);
            }
            else if(this.rb_groupA.IsChecked == true) {
                prejemnikiA.Add(add);
            }
            else if (this.rb_groupB.IsChecked == true) {
                prejemnikiB.Add(add);
            }


            InputBoxNewAddressDesc.Visibility = Visibility.Hidden;
        }

        private void NewAddressCancButton_Click(object sender, RoutedEventArgs e)
        {
            InputBoxNewAddressDesc.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Rejects input with any non-digit, and any input once the box holds two or more
        /// characters outside the selection: with "12" and nothing selected typing is blocked,
        /// while with one digit selected it can be replaced, so entries stay at most two digits.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]+");
            if (regex.IsMatch(e.Text) || ((TextBox)e.Source).Text.Length - ((TextBox)e.Source).SelectedText.Length >= 2) {
                e.Handled = true;
            }
            else {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Removes the return address held in tb1.Tag after a Yes answer; this list has no
        /// protected first entry, so any entry can go.
        /// </summary>
        private void RemoveReturnAddress_Click(object sender, RoutedEventArgs e)
        {
            if (tb1.Tag == null) return;
            bool del = WMessageBox.Show("Really delete?", "Address removal", System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.Yes;
            if (!del) return;
            if (this.posiljatelji.Contains(tb1.Tag)) {
                this.posiljatelji.Remove((Address)tb1.Tag);
            }
        }
        

        /// <summary>
        /// Turns value == parameter into a bool for the target, and a null value into null. Going
        /// back, only true returns the parameter; false or null yields Binding.DoNothing, so the
        /// source keeps its value.
        /// </summary>
        public class ComparisonConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value == null ? (bool?)null : value.Equals(parameter);
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value == null || !value.Equals(true))
                {
                    return Binding.DoNothing;
                }
                return parameter;
            }
        }


    }

}
