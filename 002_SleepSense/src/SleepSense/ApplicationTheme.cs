/*
 * Holds a visual theme as a list of per-control style entries whose colours, fonts, opacity and
 * image paths are all kept as strings, and reads and writes it as XML. Load deserializes the file
 * chosen by ThemeFile and, on any exception, falls back to the built-in defaults from Initialize
 * and raises a flag that SaveValues reports until Save rewrites the file. The SetTheme methods
 * find an entry by its Type string through SearchForObject, always in the theme returned by
 * AppState.GetTheme() rather than in this instance. They convert each non-null field with
 * StringToColor or StringToFont and write it into the control passed by ref, so a field missing
 * from the XML leaves that property as it was. Static fields cache the resolved theme path per
 * screen width and the result of the last category-icon lookup.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using EvreRex;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using mirabyte.Mobile.TouchControls;
using Microsoft.WindowsCE.Forms;
using EvreRex.TransparentControls;

namespace SleepSense {
    /// <summary>
    /// The root element is named "Theme"; each entry in Controls is written as a repeated "Control"
    /// element directly under it.
    /// </summary>
    [XmlRootAttribute("Theme")]
    public class ApplicationTheme
    {
        /// <summary>
        /// Set to true by Load only when it had to fall back to the defaults, and cleared at the
        /// start of Save; SaveValues returns it.
        /// </summary>
        private static bool _SaveValues = false;
        /// <summary>
        /// Base theme file name. ThemeFile uses it both as the fallback name and as the stem and
        /// extension of the screen-size-specific name.
        /// </summary>
        private static readonly string _File = StringTable.Get(746944876);
        /// <summary>
        /// Cache key for ThemeFile. It starts at 0, so the first access always computes a path. It
        /// holds the width value chosen in ThemeFile, and a later access reuses the cached path
        /// only when this equals the primary screen's current bounds width.
        /// </summary>
        private static int _CurrentScreenWidth = 0;
        /// <summary>
        /// Path last computed by ThemeFile, returned unchanged while the width check in ThemeFile
        /// matches.
        /// </summary>
        private static string _CurrentThemeFile = string.Empty;
        /// <summary>
        /// One-entry cache for SetThemeTouchListCategoryIcon: the last Type looked up, together
        /// with the icon path and visibility flag that lookup produced.
        /// </summary>
        private static string _Previous_Type = string.Empty;
        private static string _Previous_CategoryIcon = string.Empty;
        private static bool _Previous_ShowCategoryIcon = false;
        /// <summary>
        /// Set from the application title by Initialize. No shown code reads it back after loading.
        /// </summary>
        [XmlElementAttribute("Name")]
        public string Name { get; set; }
        /// <summary>
        /// Has no XML attribute, so the serializer writes it as an element under its property name.
        /// Initialize fills it with the current version, and Load does not compare it with
        /// anything.
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// SearchForObject scans this list from the start and returns the first entry whose Type
        /// matches. A later entry with a duplicate Type is never applied.
        /// </summary>
        [XmlElementAttribute("Control")]
        public List<ThemeControl> Controls { get; set; }

        /// <summary>
        /// Creating the list here means a fresh instance, and the one built in Initialize, always
        /// has a list to add entries to.
        /// </summary>
        public ApplicationTheme()
        {
            this.Controls = new List<ThemeControl>();
        }

        /// <summary>
        /// One styling entry. Every value is a string, so an element missing from the XML
        /// deserializes as null, and the SetTheme methods skip null fields. An empty colour or font
        /// string also leaves the current value, because StringToColor and StringToFont return
        /// their fallback for blank input.
        /// </summary>
        public class ThemeControl
        {
            /// <summary>
            /// XmlSerializer requires a public parameterless constructor to create entries while
            /// deserializing.
            /// </summary>
            public ThemeControl()
            {
            }

            /// <summary>
            /// Lookup key, matched with an exact, case-sensitive string.Equals in SearchForObject.
            /// The control-specific SetTheme methods and Initialize must use the same Type strings.
            /// </summary>
            [XmlAttributeAttribute("Type")]
            public string Type { get; set; }
            /// <summary>
            /// Colour fields accept the forms StringToColor parses: six hex digits, three hex
            /// digits, either with or without '#', or comma-separated decimal "r,g,b".
            /// </summary>
            public string BackColor { get; set; }
            public string BorderColor { get; set; }
            public string BorderColorPressed { get; set; }
            /// <summary>
            /// Comma-separated font name and size with an optional style, as read by StringToFont.
            /// FontToString writes an empty value when the font matches its 9-point regular
            /// reference font.
            /// </summary>
            public string Font { get; set; }
            public string ForeColor { get; set; }
            /// <summary>
            /// Decimal text read with Byte.Parse, so it must be an integer from 0 to 255. Anything
            /// else throws inside the calling SetTheme method, and the steps after it are skipped.
            /// </summary>
            public string Opacity { get; set; }
            /// <summary>
            /// BackgroundColor1 to BackgroundColor4 are the four normal gradient stops.
            /// SetThemeRedGreen reads the first two of one picture-box entry as its green and red
            /// colours.
            /// </summary>
            public string BackgroundColor1 { get; set; }
            public string BackgroundColor2 { get; set; }
            public string BackgroundColor3 { get; set; }
            public string BackgroundColor4 { get; set; }
            /// <summary>
            /// Only one pressed colour is stored. SetTheme_TVistaButton copies it to all four
            /// pressed gradient stops.
            /// </summary>
            public string BackgroundPressedColor1 { get; set; }
            /// <summary>
            /// Image path relative to the application folder. Some SetTheme methods prefix the
            /// application path and a folder string, while the image-file and list-icon methods
            /// pass it to ResolveFilePath as it is.
            /// </summary>
            public string ImageFile1 { get; set; }
            public string ImageFile2 { get; set; }
            public string ImageFileIcon1 { get; set; }
            public string ImageFileIcon2 { get; set; }
        }

        /// <summary>
        /// Writes this instance to whatever path ThemeFile resolves at call time, which is the
        /// screen-size-specific file if one exists and the base file otherwise. The flag is cleared
        /// before writing, so a failed save still leaves SaveValues false.
        /// </summary>
        public void Save()
        {
            _SaveValues = false;
            StreamWriter writer = null;

            try
            {
                // StreamWriter on a path creates the file or overwrites an existing one.
                writer = new StreamWriter(ThemeFile);
                XmlWriter xw = System.Xml.XmlWriter.Create(writer);
                xw.WriteStartDocument();
                // The version comment is written before serializing, so it sits in the file above
                // the root element.
                xw.WriteComment(string.Format(StringTable.Get(746942561), AppState.GetCurrentVersion()));

                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(ApplicationTheme));
                // The serializer writes the root element into a writer whose document has already
                // been started, so the header comment and the theme form one document.
                serializer.Serialize(xw, this);

                xw.WriteEndDocument();
                // Flushing and closing the XmlWriter before the StreamWriter pushes its buffered
                // output into the file before the underlying stream closes.
                xw.Flush();
                xw.Close();

                writer.Close();
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the caller gets no signal that the file was not
                // written.
                Logger.LogExceptionDetails(ex, StringTable.Get(746942547));
            }
            finally
            {
                // Runs on both paths. After a successful save the writer has already been closed,
                // and this disposes it again.
                DisposeExtensions.DisposeIfNeeded(writer);
            }
        }

        /// <summary>
        /// Builds the default theme that Load uses when the file cannot be read. Some entries are
        /// filled directly. Others are read back from a scratch control configured in code, so the
        /// stored strings are what that control reports for its properties. Each scratch control is
        /// disposed once its values are copied.
        /// </summary>
        private static ApplicationTheme Initialize()
        {
            ApplicationTheme tConfig = new ApplicationTheme();
            tConfig.Name = AppState.GetStrings().Title;
            tConfig.Version = AppState.GetCurrentVersion();

            // This run of entries sets only Type and ImageFile1. Every other field stays null, so
            // applying them changes nothing but the image.
            ThemeControl tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931672);
            tControl.ImageFile1 = StringTable.Get(746942531);
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746935159);
            tControl.ImageFile1 = StringTable.Get(746943407);
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931616);
            tControl.ImageFile1 = StringTable.Get(746943379);
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931587);
            tControl.ImageFile1 = StringTable.Get(746943487);
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746930876);
            tControl.ImageFile1 = StringTable.Get(746943466);
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931961);
            tControl.ImageFile1 = StringTable.Get(746943443);
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746930644);
            tControl.ImageFile1 = StringTable.Get(746943294);
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931904);
            tControl.ImageFile1 = StringTable.Get(746943274);
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931027);
            tControl.ImageFile1 = StringTable.Get(746943254);
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931600);
            tControl.ImageFile1 = StringTable.Get(746943359);
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931789);
            tControl.ImageFile1 = StringTable.Get(746943338);
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931698);
            tControl.ImageFile1 = StringTable.Get(746943313);
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931656);
            tControl.ImageFile1 = StringTable.Get(746943163);
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931040);
            tControl.ImageFile1 = StringTable.Get(746943139);
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746936890);
            tControl.ImageFile1 = StringTable.Get(746943118);
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746930919);
            tControl.ImageFile1 = StringTable.Get(746943226);
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931373);
            tControl.ImageFile1 = StringTable.Get(746943204);
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931389);
            tControl.ImageFile1 = StringTable.Get(746943186);
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746930935);
            // ColorToStringHTML keeps only the red, green and blue components, so any alpha in the
            // source colour is lost.
            tControl.BackColor = ColorToStringHTML(Color.LightGray);
            tControl.BorderColor = ColorToStringHTML(Color.Black);
            // A 5-point bold font differs from FontToString's 9-point regular reference font, so
            // this produces a non-empty string rather than the empty default marker.
            tControl.Font = FontToString(new Font(StringTable.Get(746931341), 5, FontStyle.Bold));
            tControl.BackgroundColor1 = ColorToStringHTML(Color.White);
            tControl.BackgroundColor2 = ColorToStringHTML(Color.White);
            tControl.BackgroundColor3 = ColorToStringHTML(Color.Green);
            tControl.BackgroundColor4 = ColorToStringHTML(Color.Red);
            tControl.ImageFile1 = StringTable.Get(746943038);
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746943018);
            // FromArgb with three arguments yields an opaque colour. Only its 16, 44 and 82
            // components end up in the string.
            tControl.BackColor = ColorToStringHTML(Color.FromArgb(16, 44, 82));
            tControl.ForeColor = ColorToStringHTML(Color.White);
            tControl.Font = FontToString(new Font(StringTable.Get(746931341), 4, FontStyle.Bold));
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746942998);
            tControl.BackColor = ColorToStringHTML(Color.White);
            tControl.ForeColor = ColorToStringHTML(Color.Gray);
            tControl.BorderColor = ColorToStringHTML(Color.Black);
            tControl.Font = FontToString(new Font(StringTable.Get(746931341), 5, FontStyle.Bold));
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746943100);
            tControl.ForeColor = ColorToStringHTML(Color.White);
            tControl.Font = FontToString(new Font(StringTable.Get(746931341), 7, FontStyle.Bold));
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746943081);
            tControl.ForeColor = ColorToStringHTML(Color.White);
            tControl.Font = FontToString(new Font(StringTable.Get(746931341), 7, FontStyle.Bold));
            tConfig.Controls.Add(tControl);

            /* TVistaButton */
            TVistaButton tvb = new TVistaButton();
            // Properties are set on a scratch button and then read back into the entry below,
            // rather than written as strings directly.
            tvb.BorderColor = Color.FromArgb(28, 81, 157);
            tvb.BorderColorPressed = Color.FromArgb(28, 81, 157);
            // Stored with ToString as decimal text, which SetTheme reads back with Byte.Parse.
            // Values must therefore stay within 0 to 255.
            tvb.Opacity = 100;
            tvb.GradientBackground.Color1 = Color.FromArgb(192, 224, 255);
            tvb.GradientBackground.Color2 = Color.FromArgb(192, 224, 255);
            tvb.GradientBackground.Color3 = Color.White;
            tvb.GradientBackground.Color4 = Color.White;
            tvb.GradientBackgroundPressed.Color1 = Color.FromArgb(200, 200, 200);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931498);
            tControl.BorderColor = ColorToStringHTML(tvb.BorderColor);
            tControl.BorderColorPressed = ColorToStringHTML(tvb.BorderColorPressed);
            tControl.Opacity = tvb.Opacity.ToString();
            tControl.BackgroundColor1 = ColorToStringHTML(tvb.GradientBackground.Color1);
            tControl.BackgroundColor2 = ColorToStringHTML(tvb.GradientBackground.Color2);
            tControl.BackgroundColor3 = ColorToStringHTML(tvb.GradientBackground.Color3);
            tControl.BackgroundColor4 = ColorToStringHTML(tvb.GradientBackground.Color4);
            tControl.BackgroundPressedColor1 = ColorToStringHTML(tvb.GradientBackgroundPressed.Color1);
            tConfig.Controls.Add(tControl);
            // The scratch button is disposed once its values have been turned into strings. The
            // entry keeps no reference to it.
            DisposeExtensions.DisposeIfNeeded(tvb);

            /* TPictureBox */
            TPictureBox tpb = new TPictureBox();
            tpb.BackColor = Color.Black;
            tpb.Font = new Font(StringTable.Get(746931359), 7, FontStyle.Bold);
            tpb.ForeColor = Color.White;

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931467);
            tControl.BackColor = ColorToStringHTML(tpb.BackColor);
            tControl.Font = FontToString(tpb.Font);
            tControl.ForeColor = ColorToStringHTML(tpb.ForeColor);
            tControl.ImageFile1 = StringTable.Get(746943066);
            // Green in BackgroundColor1 and red in BackgroundColor2. SetThemeRedGreen reads this
            // same Type and maps them back in that order.
            tControl.BackgroundColor1 = ColorToStringHTML(Color.Green);
            tControl.BackgroundColor2 = ColorToStringHTML(Color.Red);
            tConfig.Controls.Add(tControl);
            DisposeExtensions.DisposeIfNeeded(tpb);

            // The disabled border colour and pressed stops 2 to 4 set here have no fields in
            // ThemeControl and are not stored. SetTheme_TVistaButton derives the disabled border
            // from BorderColor and fills the pressed stops from BackgroundPressedColor1.
            tvb = new TVistaButton();
            tvb.BorderColor = Color.FromArgb(0, 64, 128);
            tvb.BorderColorDisabled = Color.FromArgb(0, 64, 128);
            tvb.BorderColorPressed = Color.FromArgb(0, 64, 128);
            tvb.Font = new Font(StringTable.Get(746931341), 9, FontStyle.Bold);
            tvb.ForeColor = Color.White;
            tvb.Opacity = 125;
            tvb.GradientBackground.Color1 = Color.FromArgb(177, 216, 233);
            tvb.GradientBackground.Color2 = Color.FromArgb(57, 99, 175);
            tvb.GradientBackground.Color3 = Color.FromArgb(0, 64, 128);
            tvb.GradientBackground.Color4 = Color.FromArgb(57, 99, 175);
            tvb.GradientBackgroundPressed.Color1 = Color.Red;
            tvb.GradientBackgroundPressed.Color2 = Color.Red;
            tvb.GradientBackgroundPressed.Color3 = Color.Red;
            tvb.GradientBackgroundPressed.Color4 = Color.Red;

            // Both this entry and the next copy the same scratch button, so the two Types start
            // with identical styling.
            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931508);
            tControl.BorderColor = ColorToStringHTML(tvb.BorderColor);
            tControl.BorderColorPressed = ColorToStringHTML(tvb.BorderColorPressed);
            tControl.Font = FontToString(tvb.Font);
            tControl.ForeColor = ColorToStringHTML(tvb.ForeColor);
            tControl.Opacity = tvb.Opacity.ToString();
            tControl.BackgroundColor1 = ColorToStringHTML(tvb.GradientBackground.Color1);
            tControl.BackgroundColor2 = ColorToStringHTML(tvb.GradientBackground.Color2);
            tControl.BackgroundColor3 = ColorToStringHTML(tvb.GradientBackground.Color3);
            tControl.BackgroundColor4 = ColorToStringHTML(tvb.GradientBackground.Color4);
            tControl.BackgroundPressedColor1 = ColorToStringHTML(tvb.GradientBackgroundPressed.Color1);
            tConfig.Controls.Add(tControl);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746943040);
            tControl.BorderColor = ColorToStringHTML(tvb.BorderColor);
            tControl.BorderColorPressed = ColorToStringHTML(tvb.BorderColorPressed);
            tControl.Font = FontToString(tvb.Font);
            tControl.ForeColor = ColorToStringHTML(tvb.ForeColor);
            tControl.Opacity = tvb.Opacity.ToString();
            tControl.BackgroundColor1 = ColorToStringHTML(tvb.GradientBackground.Color1);
            tControl.BackgroundColor2 = ColorToStringHTML(tvb.GradientBackground.Color2);
            tControl.BackgroundColor3 = ColorToStringHTML(tvb.GradientBackground.Color3);
            tControl.BackgroundColor4 = ColorToStringHTML(tvb.GradientBackground.Color4);
            tControl.BackgroundPressedColor1 = ColorToStringHTML(tvb.GradientBackgroundPressed.Color1);
            tConfig.Controls.Add(tControl);
            DisposeExtensions.DisposeIfNeeded(tvb);

            /* TVistaButton2 */
            tvb = new TVistaButton();
            // GradientBackground.Color4 is never set on this scratch button, and the entry below
            // leaves BackgroundColor4 null, so applying it leaves the button's fourth stop
            // unchanged.
            tvb.ForeColor = Color.LightGray;
            tvb.Font = new Font(StringTable.Get(746931359), 9, FontStyle.Bold);
            tvb.BorderColor = Color.White;
            tvb.BorderColorPressed = Color.Red;
            tvb.Opacity = 80;
            tvb.GradientBackground.Color1 = Color.White;
            tvb.GradientBackground.Color2 = Color.Green;
            tvb.GradientBackground.Color3 = Color.Red;
            tvb.GradientBackgroundPressed.Color1 = Color.Green;

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931483);
            tControl.Font = FontToString(tvb.Font);
            tControl.ForeColor = ColorToStringHTML(tvb.ForeColor);
            tControl.BorderColor = ColorToStringHTML(tvb.BorderColor);
            tControl.BorderColorPressed = ColorToStringHTML(tvb.BorderColorPressed);
            tControl.Opacity = tvb.Opacity.ToString();
            tControl.BackgroundColor1 = ColorToStringHTML(tvb.GradientBackground.Color1);
            tControl.BackgroundColor2 = ColorToStringHTML(tvb.GradientBackground.Color2);
            tControl.BackgroundColor3 = ColorToStringHTML(tvb.GradientBackground.Color3);
            tControl.BackgroundPressedColor1 = ColorToStringHTML(tvb.GradientBackgroundPressed.Color1);
            tConfig.Controls.Add(tControl);
            DisposeExtensions.DisposeIfNeeded(tvb);

            /* TPictureBox2 */
            tpb = new TPictureBox();
            // Same colours and font as the first picture-box entry, with a different image file.
            tpb.BackColor = Color.Black;
            tpb.Font = new Font(StringTable.Get(746931359), 7, FontStyle.Bold);
            tpb.ForeColor = Color.White;

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931576);
            tControl.BackColor = ColorToStringHTML(tpb.BackColor);
            tControl.Font = FontToString(tpb.Font);
            tControl.ForeColor = ColorToStringHTML(tpb.ForeColor);
            tControl.ImageFile1 = StringTable.Get(746945969);
            tControl.BackgroundColor1 = ColorToStringHTML(Color.Green);
            tControl.BackgroundColor2 = ColorToStringHTML(Color.Red);
            tConfig.Controls.Add(tControl);
            DisposeExtensions.DisposeIfNeeded(tpb);

            /* TouchListBox */
            TouchListBox tlb = new TouchListBox();
            // One scratch list box feeds three entries. Their Types share one prefix with
            // different suffixes, and SetThemeTouchListBox appends the same three suffixes to find
            // them.
            tlb.Font = new Font(StringTable.Get(746931341), 9, FontStyle.Bold);
            tlb.ForeColor = Color.White;
            tlb.TextColor = Color.White;
            tlb.BackColor = Color.SlateGray;
            tlb.ItemBackgroundColor = Color.SlateGray;

            tControl = new ThemeControl();
            // Prefix plus the first suffix. SetThemeTouchListBox reads this entry for the main
            // font, text colour, background colour and ItemBackgroundImage.
            tControl.Type = StringTable.Get(746931560) + StringTable.Get(746934490);
            tControl.Font = FontToString(tlb.Font);
            tControl.ForeColor = ColorToStringHTML(tlb.ForeColor);
            tControl.BackColor = ColorToStringHTML(tlb.BackColor);
            tControl.ImageFile1 = StringTable.Get(746945934);
            tConfig.Controls.Add(tControl);

            // Sub-text settings are added to the scratch list box only now, so the first entry
            // above was built without them.
            tlb.SubTextFont = new Font(StringTable.Get(746931328), 8, FontStyle.Regular);
            tlb.SubTextColor = Color.WhiteSmoke;
            tlb.ItemBackgroundColor2 = Color.LightSlateGray;

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931560) + StringTable.Get(746934482);
            tControl.Font = FontToString(tlb.SubTextFont);
            tControl.ForeColor = ColorToStringHTML(tlb.SubTextColor);
            tControl.BackColor = ColorToStringHTML(tlb.ItemBackgroundColor2);
            tControl.ImageFile1 = StringTable.Get(746946026);
            tConfig.Controls.Add(tControl);

            tlb.TextColorSelected = Color.White;
            tlb.SubTextColorSelected = Color.WhiteSmoke;
            tlb.ItemBackgroundColorSelected = Color.Gray;

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931560) + StringTable.Get(746944940);
            tControl.Font = FontToString(tlb.SubTextFont);
            tControl.ForeColor = ColorToStringHTML(tlb.SubTextColor);
            tControl.BackColor = ColorToStringHTML(tlb.ItemBackgroundColor2);
            tControl.ImageFile1 = StringTable.Get(746945990);
            tConfig.Controls.Add(tControl);
            DisposeExtensions.DisposeIfNeeded(tlb);

            // Font is never set on this scratch button, so the entry stores FontToString of the
            // control's own default font. That string is empty if the font matches FontToString's
            // reference font.
            tvb = new TVistaButton();
            tvb.BackColor = Color.Silver;
            tvb.ForeColor = Color.Silver;
            tvb.BorderColor = Color.FromArgb(28, 81, 157);
            tvb.BorderColorPressed = Color.FromArgb(28, 81, 157);
            tvb.Opacity = 100;
            tvb.GradientBackground.Color1 = Color.FromArgb(192, 224, 255);
            tvb.GradientBackground.Color2 = Color.FromArgb(192, 224, 255);
            tvb.GradientBackground.Color3 = Color.White;
            tvb.GradientBackground.Color4 = Color.White;
            tvb.GradientBackgroundPressed.Color1 = Color.FromArgb(200, 200, 200);

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931545);
            tControl.Font = FontToString(tvb.Font);
            tControl.ForeColor = ColorToStringHTML(tvb.ForeColor);
            tControl.BorderColor = ColorToStringHTML(tvb.BorderColor);
            tControl.BorderColorPressed = ColorToStringHTML(tvb.BorderColorPressed);
            tControl.Opacity = tvb.Opacity.ToString();
            tControl.BackgroundColor1 = ColorToStringHTML(tvb.GradientBackground.Color1);
            tControl.BackgroundColor2 = ColorToStringHTML(tvb.GradientBackground.Color2);
            tControl.BackgroundColor3 = ColorToStringHTML(tvb.GradientBackground.Color3);
            tControl.BackgroundColor4 = ColorToStringHTML(tvb.GradientBackground.Color4);
            tControl.BackgroundPressedColor1 = ColorToStringHTML(tvb.GradientBackgroundPressed.Color1);
            tConfig.Controls.Add(tControl);
            DisposeExtensions.DisposeIfNeeded(tvb);

            /* Wheel */
            iWheel tww = new iWheel();
            // The wheel's shadow colour is stored in the BorderColor field, and SetTheme_Wheel
            // maps it back to ShadowColor.
            tww.ShadowColor = Color.Black;
            tww.BackColor = Color.Black;
            tww.ForeColor = Color.Black;

            tControl = new ThemeControl();
            tControl.Type = StringTable.Get(746931529);
            tControl.BorderColor = ColorToStringHTML(tww.ShadowColor);
            tControl.BackColor = ColorToStringHTML(tww.BackColor);
            tControl.ForeColor = ColorToStringHTML(tww.ForeColor);
            tConfig.Controls.Add(tControl);
            DisposeExtensions.DisposeIfNeeded(tww);
            // The returned theme is not written to disk here. Load raises the save flag so a
            // caller can persist it.
            return tConfig;
        }

        /// <summary>
        /// True after Load fell back to the defaults, until the next Save.
        /// </summary>
        public bool SaveValues()
        {
            return _SaveValues;
        }

        /// <summary>
        /// Builds a path of the form application path, folder string, then a name formatted from
        /// the base name without its extension, a width, a height and the extension. If that file
        /// does not exist, it falls back to the base file name in the same folder.
        /// </summary>
        public static string ThemeFile
        {
            get
            {
                // Cache check. It compares the stored width value with the raw bounds width, not
                // with the orientation-adjusted value computed below.
                if (_CurrentScreenWidth == Screen.PrimaryScreen.Bounds.Width)
                {
                    return _CurrentThemeFile;
                }

                int width;
                int height;

                // In the 90 and 270 degree orientations the bounds are used as they are. Otherwise
                // they are swapped, so with bounds 240 wide and 320 high the name is built from
                // width 320 and height 240, and 320 is stored as the cache key.
                if (((Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation == ScreenOrientation.Angle90) ||
                    (Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation == ScreenOrientation.Angle270)))
                {
                    height = Screen.PrimaryScreen.Bounds.Height;
                    width = Screen.PrimaryScreen.Bounds.Width;
                    _CurrentScreenWidth = width;
                }
                else
                {
                    width = Screen.PrimaryScreen.Bounds.Height;
                    height = Screen.PrimaryScreen.Bounds.Width;
                    _CurrentScreenWidth = width;
                }

                // The format string and folder come from the string table. The screen size becomes
                // part of the file name so each resolution can have its own theme file.
                _CurrentThemeFile = AppState.GetApplicationPath() + StringTable.Get(746930943) + string.Format(StringTable.Get(746945842), Path.GetFileNameWithoutExtension(_File), width, height, Path.GetExtension(_File));
                // Only the size-specific file is tested for existence. The base file is not
                // checked, so a missing base file surfaces later as an IOException in Load or
                // Save.
                if (!File.Exists(_CurrentThemeFile))
                {
                    _CurrentThemeFile = AppState.GetApplicationPath() + StringTable.Get(746930943) + _File;
                }

                return _CurrentThemeFile;
            }
        }

        /// <summary>
        /// Always returns a theme: either the deserialized one or, after any exception, the
        /// defaults from Initialize. In the fallback case the failure is reported, logged, and the
        /// save flag is raised.
        /// </summary>
        public static ApplicationTheme Load()
        {
            ApplicationTheme theme = null;
            string exception = string.Empty;
            StreamReader reader = null;
            try
            {
                // Open the stream and read it back.
                reader = new StreamReader(ThemeFile);

                XmlSerializer serializer = new XmlSerializer(typeof(ApplicationTheme));

                // Malformed XML or a document that does not match the type makes Deserialize throw
                // InvalidOperationException, which the general catch handles.
                theme = (ApplicationTheme)serializer.Deserialize(reader);
            }
            catch (System.IO.IOException ex)
            {
                // The empty instance created here is immediately replaced by the result of
                // Initialize.
                theme = new ApplicationTheme();
                theme = Initialize();
                exception = string.Format(StringTable.Get(746945817), ex.Message.ToString());
            }
            catch (System.Exception ex)
            {
                theme = new ApplicationTheme();
                theme = Initialize();
                exception = string.Format(StringTable.Get(746945910), ex.Message.ToString());
            }
            finally
            {
                // The text is non-empty only when one of the catch blocks ran, so the report and
                // the flag apply only to the fallback case.
                if (exception.Length > 0)
                {
                    // Raised before the warnings and lowered after them, so the count is unchanged
                    // on exit while the logging in between sees it increased.
                    Logger.ErrorCount++;
                    // Chooses between a message box naming the theme file and a log warning only,
                    // depending on whether StringConstants.EmptyText is empty.
                    if (StringConstants.EmptyText.Length == 0)
                    {
                        MessageBox.Show(string.Format(AppState.GetStrings().xResetTheme, ThemeFile), AppState.NAME, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    }
                    else
                    {
                        Logger.LogWarning(string.Format(StringTable.Get(746945869), ThemeFile));
                    }

                    // Marks the defaults as unsaved so SaveValues reports true until Save runs.
                    _SaveValues = true;
                    Logger.LogWarning(string.Format(StringTable.Get(746945701), exception.ToString()));
                    Logger.LogWarning(string.Format(StringTable.Get(746945687), ThemeFile));
                    Logger.ErrorCount--;
                }

                // The reader is null when its constructor threw, so it is closed only if it was
                // opened.
                if (reader != null)
                {
                    reader.Close();
                }
                DisposeExtensions.DisposeIfNeeded(reader);
            }

            return theme;
        }

        /// <summary>
        /// Concatenates red, green and blue, each formatted with the same format string from the
        /// string table, and drops alpha. On failure it returns an empty string, which
        /// StringToColor treats as keep-current.
        /// </summary>
        public static string ColorToStringHTML(Color CurrentColor)
        {
            string Result = string.Empty;
            try
            {
                Result = CurrentColor.R.ToString(StringTable.Get(746945783)) + CurrentColor.G.ToString(StringTable.Get(746945783)) + CurrentColor.B.ToString(StringTable.Get(746945783));
            }
            catch (System.Exception ex)
            {
                Logger.ReportException(ex, string.Format(StringTable.Get(746945774), CurrentColor.ToString(), ThemeFile));
            }

            return Result;
        }

        /// <summary>
        /// Parses a theme colour string and returns CurrColor when the string is blank, has an
        /// unrecognised shape or fails to parse. StringColor must not be null, because Trim runs
        /// outside the try. Each caller shown checks for null first.
        /// </summary>
        public static Color StringToColor(string StringColor, Color CurrColor)
        {
            StringColor = StringColor.Trim();
            if (StringColor.Length == 0)
            {
                return CurrColor;
            }

            // The removal only runs when a '#' is present, so plain hex and "r,g,b" strings pass
            // through unchanged.
            if (StringColor.IndexOf('#') != -1)
            {
                StringColor = StringColor.Replace(StringTable.Get(746945594), string.Empty);
            }

            int r = 0;
            int g = 0;
            int b = 0;
            bool parsed = false;
            try
            {
                // Six characters are read as two hex digits per channel. For example, "1C519D"
                // gives r = 0x1C = 28, g = 0x51 = 81 and b = 0x9D = 157. A non-hex character
                // throws and the current colour is kept.
                if (StringColor.Length == 6)
                {
                    r = Int32.Parse(StringColor.Substring(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                    g = Int32.Parse(StringColor.Substring(2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                    b = Int32.Parse(StringColor.Substring(4, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                    parsed = true;
                }
                else if (StringColor.Length == 3)
                {
                    r = Int32.Parse(StringColor[0].ToString() + StringColor[0].ToString(), System.Globalization.NumberStyles.AllowHexSpecifier);
                    g = Int32.Parse(StringColor[1].ToString() + StringColor[1].ToString(), System.Globalization.NumberStyles.AllowHexSpecifier);
                    b = Int32.Parse(StringColor[2].ToString() + StringColor[2].ToString(), System.Globalization.NumberStyles.AllowHexSpecifier);
                    parsed = true;
                }
                else
                {
                    // Assume R,G,B
                    string newString = StringColor.Trim();
                    newString = newString.Replace(StringTable.Get(746935796), string.Empty);
                    string[] words = newString.Split(',');
                    // Any other count of comma-separated parts leaves parsed false and the
                    // current colour unchanged.
                    if (words.Length == 3)
                    {
                        r = int.Parse(words[0]);
                        g = int.Parse(words[1]);
                        b = int.Parse(words[2]);
                        parsed = true;
                    }
                }
                // A component above 255 makes Color.FromArgb throw. The exception is caught below,
                // and the current colour is returned.
                if (parsed == true)
                {
                    CurrColor = Color.FromArgb(r, g, b);
                }
            }
            catch (System.Exception ex)
            {
                // Logs the string and theme file, then falls through to return CurrColor
                // unchanged.
                Logger.ReportException(ex, string.Format(StringTable.Get(746945586), StringColor, ThemeFile));
            }

            return CurrColor;
        }

        /// <summary>
        /// Returns an empty string when the font formats the same as a 9-point regular reference
        /// font, and otherwise returns the name, size and style joined by a second format string.
        /// The reference font is created and disposed on every call.
        /// </summary>
        public static string FontToString(Font fn)
        {
            // Only used for the comparison, then disposed.
            Font defaultFont = new Font(StringTable.Get(746931341), 9, FontStyle.Regular);
            // Compares formatted text rather than Font objects, so two fonts count as equal when
            // their name, size and style format alike.
            string sFn = string.Format(StringTable.Get(746936365), fn.Name, fn.Size, fn.Style);
            string sDefaultFont = string.Format(StringTable.Get(746936365), defaultFont.Name, defaultFont.Size, defaultFont.Style);
            DisposeExtensions.DisposeIfNeeded(defaultFont);
            if (sFn.Equals(sDefaultFont))
            {
                return string.Empty;
            }

            // Style is written through the enum's ToString. StringToFont only recognises bold by
            // comparing the third part with a string-table value, and treats any other style text
            // as regular.
            return string.Format(StringTable.Get(746945546), fn.Name.ToString(), fn.Size.ToString(), fn.Style.ToString());
        }

        /// <summary>
        /// Returns CurrFont for null or blank input, for a part count other than two or three, and
        /// when parsing fails. In every other case it returns a newly created Font, and the old one
        /// is not disposed here.
        /// </summary>
        public static Font StringToFont(string StringFont, Font CurrFont)
        {
            if (StringFont == null)
            {
                return CurrFont;
            }

            StringFont = StringFont.Trim();
            if (StringFont.Length == 0)
            {
                return CurrFont;
            }

            try
            {
                Font newFont;
                string newString = StringFont.Trim();
                // The string-table value is stripped before splitting, so it never reaches the
                // font name or size parts.
                newString = newString.Replace(StringTable.Get(746935796), string.Empty);
                string[] words = newString.Split(',');
                // Two parts mean a name and a size with regular style. For example, "Tahoma,9"
                // gives a 9-point regular font.
                if (words.Length == 2)
                {
                    newFont = new Font(words[0], float.Parse(words[1]), FontStyle.Regular);
                    CurrFont = newFont;
                }
                if (words.Length == 3)
                {
                    // An exact, case-sensitive comparison of the third part, including any spaces
                    // around it. Anything that does not match gives a regular font.
                    if (words[2].Equals(StringTable.Get(746945654)))
                    {
                        newFont = new Font(words[0], float.Parse(words[1]), FontStyle.Bold);
                    }
                    else
                    {
                        newFont = new Font(words[0], float.Parse(words[1]), FontStyle.Regular);
                    }
                    CurrFont = newFont;
                }
            }
            catch (System.Exception ex)
            {
                // A size that float.Parse cannot read, or a font that cannot be created, is
                // logged, and the current font is kept.
                Logger.ReportException(ex, string.Format(StringTable.Get(746945643), StringFont, ThemeFile));
            }

            return CurrFont;
        }

        /// <summary>
        /// Copies the background, border, normal gradient and opacity from a button to a panel.
        /// Font, fore colour and the pressed or disabled gradients are not copied. The updates are
        /// bracketed by SuspendLayout and ResumeLayout.
        /// </summary>
        public static void CopyColorsTheme_Button_TPanel(ref TVistaButton from, ref TPanelVista to)
        {
            to.SuspendLayout();
            to.BackColor = from.BackColor;
            to.BorderColor = from.BorderColor;
            to.GradientBackground.Color1 = from.GradientBackground.Color1;
            to.GradientBackground.Color2 = from.GradientBackground.Color2;
            to.GradientBackground.Color3 = from.GradientBackground.Color3;
            to.GradientBackground.Color4 = from.GradientBackground.Color4;
            to.Opacity = from.Opacity;
            to.ResumeLayout();
        }

        /// <summary>
        /// Copies every colour, the font, all three gradient sets (normal, disabled and pressed)
        /// and the opacity from one button to another.
        /// </summary>
        public static void CopyColorsTheme_TVistaButton(ref TVistaButton from, ref TVistaButton to)
        {
            to.SuspendLayout();
            to.BackColor = from.BackColor;
            to.BorderColor = from.BorderColor;
            to.BorderColorDisabled = from.BorderColorDisabled;
            to.BorderColorPressed = from.BorderColorPressed;
            to.Font = from.Font;
            to.ForeColor = from.ForeColor;
            to.GradientBackground.Color1 = from.GradientBackground.Color1;
            to.GradientBackground.Color2 = from.GradientBackground.Color2;
            to.GradientBackground.Color3 = from.GradientBackground.Color3;
            to.GradientBackground.Color4 = from.GradientBackground.Color4;
            to.GradientBackgroundDisabled.Color1 = from.GradientBackgroundDisabled.Color1;
            to.GradientBackgroundDisabled.Color2 = from.GradientBackgroundDisabled.Color2;
            to.GradientBackgroundDisabled.Color3 = from.GradientBackgroundDisabled.Color3;
            to.GradientBackgroundDisabled.Color4 = from.GradientBackgroundDisabled.Color4;
            to.GradientBackgroundPressed.Color1 = from.GradientBackgroundPressed.Color1;
            to.GradientBackgroundPressed.Color2 = from.GradientBackgroundPressed.Color2;
            to.GradientBackgroundPressed.Color3 = from.GradientBackgroundPressed.Color3;
            to.GradientBackgroundPressed.Color4 = from.GradientBackgroundPressed.Color4;
            to.Opacity = from.Opacity;
            to.ResumeLayout();
        }

        /// <summary>
        /// Copies the same subset as the button-to-panel copy: back colour, border, the four normal
        /// gradient stops and opacity.
        /// </summary>
        public static void CopyColorsTheme_TPanelVista(ref TPanelVista from, ref TPanelVista to)
        {
            to.SuspendLayout();
            to.BackColor = from.BackColor;
            to.BorderColor = from.BorderColor;
            to.GradientBackground.Color1 = from.GradientBackground.Color1;
            to.GradientBackground.Color2 = from.GradientBackground.Color2;
            to.GradientBackground.Color3 = from.GradientBackground.Color3;
            to.GradientBackground.Color4 = from.GradientBackground.Color4;
            to.Opacity = from.Opacity;
            to.ResumeLayout();
        }

        /// <summary>
        /// Applies a theme entry to a button, one property at a time. sThisStep records the current
        /// property so an error report names it. The first exception stops the remaining steps, and
        /// properties already applied stay. If SearchForObject finds no match it returns 0, so the
        /// first entry in the list is applied.
        /// </summary>
        public static void SetTheme_TVistaButton(string Type, ref TVistaButton rObject)
        {
            int c = SearchForObject(Type);
            string sThisStep = string.Empty;
            try
            {
                //BorderColor
                sThisStep = StringTable.Get(746945600);
                if (AppState.GetTheme().Controls[c].BorderColor != null)
                {
                    rObject.BorderColor = StringToColor(AppState.GetTheme().Controls[c].BorderColor, rObject.BorderColor);
                    // The theme has no disabled border field, so the disabled border always
                    // mirrors the normal one.
                    rObject.BorderColorDisabled = rObject.BorderColor;
                }

                //BorderColorPressed
                sThisStep = StringTable.Get(746946482);
                if (AppState.GetTheme().Controls[c].BorderColorPressed != null)
                {
                    rObject.BorderColorPressed = StringToColor(AppState.GetTheme().Controls[c].BorderColorPressed, rObject.BorderColorPressed);
                }

                //Font
                sThisStep = StringTable.Get(746946453);
                if (AppState.GetTheme().Controls[c].Font != null)
                {
                    rObject.Font = StringToFont(AppState.GetTheme().Controls[c].Font, rObject.Font);
                }

                //ForeColor
                sThisStep = StringTable.Get(746946446);
                if (AppState.GetTheme().Controls[c].ForeColor != null)
                {
                    rObject.ForeColor = StringToColor(AppState.GetTheme().Controls[c].ForeColor, rObject.ForeColor);
                }

                //Opacity
                sThisStep = StringTable.Get(746946558);
                if (AppState.GetTheme().Controls[c].Opacity != null)
                {
                    // For example, "125" gives 125. "300" or "abc" throws, is reported under the
                    // opacity step, and skips the gradient and icon steps.
                    rObject.Opacity = Byte.Parse(AppState.GetTheme().Controls[c].Opacity.ToString());
                }

                sThisStep = StringTable.Get(746946540);
                if (AppState.GetTheme().Controls[c].BackgroundColor1 != null)
                {
                    rObject.GradientBackground.Color1 = StringToColor(AppState.GetTheme().Controls[c].BackgroundColor1, rObject.GradientBackground.Color1);
                    // Each normal gradient stop is mirrored into the disabled gradient, so a
                    // disabled button keeps the same background.
                    rObject.GradientBackgroundDisabled.Color1 = rObject.GradientBackground.Color1;
                }

                sThisStep = StringTable.Get(746946517);
                if (AppState.GetTheme().Controls[c].BackgroundColor2 != null)
                {
                    rObject.GradientBackground.Color2 = StringToColor(AppState.GetTheme().Controls[c].BackgroundColor2, rObject.GradientBackground.Color2);
                    rObject.GradientBackgroundDisabled.Color2 = rObject.GradientBackground.Color2;
                }

                sThisStep = StringTable.Get(746946498);
                if (AppState.GetTheme().Controls[c].BackgroundColor3 != null)
                {
                    rObject.GradientBackground.Color3 = StringToColor(AppState.GetTheme().Controls[c].BackgroundColor3, rObject.GradientBackground.Color3);
                    rObject.GradientBackgroundDisabled.Color3 = rObject.GradientBackground.Color3;
                }

                sThisStep = StringTable.Get(746946347);
                if (AppState.GetTheme().Controls[c].BackgroundColor4 != null)
                {
                    rObject.GradientBackground.Color4 = StringToColor(AppState.GetTheme().Controls[c].BackgroundColor4, rObject.GradientBackground.Color4);
                    rObject.GradientBackgroundDisabled.Color4 = rObject.GradientBackground.Color4;
                }

                //BackgroundPressedColor1
                sThisStep = StringTable.Get(746946320);
                if (AppState.GetTheme().Controls[c].BackgroundPressedColor1 != null)
                {
                    rObject.GradientBackgroundPressed.Color1 = StringToColor(AppState.GetTheme().Controls[c].BackgroundPressedColor1, rObject.GradientBackgroundPressed.Color1);
                    // One stored pressed colour fills all four pressed stops, which gives a flat
                    // pressed background.
                    rObject.GradientBackgroundPressed.Color2 = rObject.GradientBackgroundPressed.Color1;
                    rObject.GradientBackgroundPressed.Color3 = rObject.GradientBackgroundPressed.Color1;
                    rObject.GradientBackgroundPressed.Color4 = rObject.GradientBackgroundPressed.Color1;
                }

                //ImageFile1 (Icon)
                sThisStep = StringTable.Get(746946422);
                // The icon path is changed only when a non-empty ImageFileIcon1 is present. It is
                // resolved under the application path and the folder string.
                if (AppState.GetTheme().Controls[c].ImageFileIcon1 != null && AppState.GetTheme().Controls[c].ImageFileIcon1.Length != 0)
                {
                    rObject.ImageFileIcon = FileSizeFormatter.ResolveFilePath(AppState.GetApplicationPath() + StringTable.Get(746930943) + AppState.GetTheme().Controls[c].ImageFileIcon1);
                }
            }
            catch (System.Exception ex)
            {
                Logger.ReportException(ex, string.Format(StringTable.Get(746946397), Type, sThisStep, ThemeFile));
            }
        }

        /// <summary>
        /// Same step-by-step pattern as the button version, but it reads only BorderColor,
        /// ForeColor, Opacity and the four normal gradient stops. There is no disabled or pressed
        /// mirroring, and font and images are not read.
        /// </summary>
        public static void SetTheme_TPanelVista(string Type, ref TPanelVista rObject)
        {
            int c = SearchForObject(Type);
            string sThisStep = string.Empty;
            try
            {
                //BorderColor
                sThisStep = StringTable.Get(746945600);
                if (AppState.GetTheme().Controls[c].BorderColor != null)
                {
                    rObject.BorderColor = StringToColor(AppState.GetTheme().Controls[c].BorderColor, rObject.BorderColor);
                }

                //ForeColor
                sThisStep = StringTable.Get(746946446);
                if (AppState.GetTheme().Controls[c].ForeColor != null)
                {
                    rObject.ForeColor = StringToColor(AppState.GetTheme().Controls[c].ForeColor, rObject.ForeColor);
                }

                //Opacity
                sThisStep = StringTable.Get(746946558);
                if (AppState.GetTheme().Controls[c].Opacity != null)
                {
                    rObject.Opacity = Byte.Parse(AppState.GetTheme().Controls[c].Opacity.ToString());
                }

                sThisStep = StringTable.Get(746946540);
                if (AppState.GetTheme().Controls[c].BackgroundColor1 != null)
                {
                    rObject.GradientBackground.Color1 = StringToColor(AppState.GetTheme().Controls[c].BackgroundColor1, rObject.GradientBackground.Color1);
                }

                sThisStep = StringTable.Get(746946517);
                if (AppState.GetTheme().Controls[c].BackgroundColor2 != null)
                {
                    rObject.GradientBackground.Color2 = StringToColor(AppState.GetTheme().Controls[c].BackgroundColor2, rObject.GradientBackground.Color2);
                }

                sThisStep = StringTable.Get(746946498);
                if (AppState.GetTheme().Controls[c].BackgroundColor3 != null)
                {
                    rObject.GradientBackground.Color3 = StringToColor(AppState.GetTheme().Controls[c].BackgroundColor3, rObject.GradientBackground.Color3);
                }

                sThisStep = StringTable.Get(746946347);
                if (AppState.GetTheme().Controls[c].BackgroundColor4 != null)
                {
                    rObject.GradientBackground.Color4 = StringToColor(AppState.GetTheme().Controls[c].BackgroundColor4, rObject.GradientBackground.Color4);
                }
            }
            catch (System.Exception ex)
            {
                Logger.ReportException(ex, string.Format(StringTable.Get(746946220), Type, sThisStep, ThemeFile));
            }
        }

        /// <summary>
        /// Applies colours, font and image to a picture box.
        /// </summary>
        public static void SetThemeTPictureBox(string Type, ref TPictureBox rObject)
        {
            // Looks up the entry before the try, then applies back colour, font, fore colour and
            // image in order. Failures are reported under the current step.
            int c = SearchForObject(Type);
            string sThisStep = string.Empty;
            try
            {
                //BackColor
                sThisStep = StringTable.Get(746946303);
                if (AppState.GetTheme().Controls[c].BackColor != null)
                {
                    rObject.BackColor = StringToColor(AppState.GetTheme().Controls[c].BackColor, rObject.BackColor);
                }

                //Font
                sThisStep = StringTable.Get(746946453);
                if (AppState.GetTheme().Controls[c].Font != null)
                {
                    rObject.Font = StringToFont(AppState.GetTheme().Controls[c].Font, rObject.Font);
                }

                //ForeColor
                sThisStep = StringTable.Get(746946446);
                if (AppState.GetTheme().Controls[c].ForeColor != null)
                {
                    rObject.ForeColor = StringToColor(AppState.GetTheme().Controls[c].ForeColor, rObject.ForeColor);
                }

                //ImageFile1
                sThisStep = StringTable.Get(746946287);
                if (AppState.GetTheme().Controls[c].ImageFile1 != null && AppState.GetTheme().Controls[c].ImageFile1.Length != 0)
                {
                    // The image path is built from the application path, the folder string and
                    // ImageFile1 before resolving, as in the button icon step.
                    rObject.ImageFile = FileSizeFormatter.ResolveFilePath(AppState.GetApplicationPath() + StringTable.Get(746930943) + AppState.GetTheme().Controls[c].ImageFile1);
                }
            }
            catch (System.Exception ex)
            {
                Logger.ReportException(ex, string.Format(StringTable.Get(746946270), Type, sThisStep, ThemeFile));
            }
        }

        /// <summary>
        /// Writes the entry's image path into rObject, resolving ImageFile1 without the
        /// application-path prefix, and optionally converting the result to a relative path. If the
        /// entry has no image, rObject keeps the caller's value.
        /// </summary>
        public static void SetThemeImageFile1(string Type, ref string rObject, bool bRelativePath)
        {
            string sThisStep = string.Empty;
            int c = ApplicationTheme.SearchForObject(Type);
            try
            {
                //ImageFile1
                sThisStep = StringTable.Get(746946287);
                if (AppState.GetTheme().Controls[c].ImageFile1 != null && AppState.GetTheme().Controls[c].ImageFile1.Length != 0)
                {
                    if (bRelativePath)
                    {
                        rObject = FileSizeFormatter.ToRelativePath(FileSizeFormatter.ResolveFilePath(AppState.GetTheme().Controls[c].ImageFile1));
                    }
                    else
                    {
                        rObject = FileSizeFormatter.ResolveFilePath(AppState.GetTheme().Controls[c].ImageFile1);
                    }
                }
                // Runs whether or not the entry had an image, so a caller's non-empty value
                // satisfies it. An empty result is reported as an error through the catch below,
                // and a null rObject throws there too.
                if (rObject.Length == 0)
                {
                    throw new System.Exception(StringTable.Get(746946089));
                }
            }
            catch (System.Exception ex)
            {
                Logger.ReportException(ex, string.Format(StringTable.Get(746946270), Type, sThisStep, ThemeFile));
            }
        }


        /// <summary>
        /// Sets the item's icon from the entry's ImageFile1.
        /// </summary>
        public static void SetThemeTouchListItemIcon(string Type, ref TouchListBox.TouchListItem rObject)
        {
            string sThisStep = string.Empty;
            int c = ApplicationTheme.SearchForObject(Type);
            // Hidden first, so an entry with no image, or a failure before the assignment, leaves
            // the icon hidden.
            rObject.ShowItemIcon = false;
            try
            {
                //ImageFile1
                sThisStep = StringTable.Get(746946287);
                if (AppState.GetTheme().Controls[c].ImageFile1 != null && AppState.GetTheme().Controls[c].ImageFile1.Length != 0)
                {
                    rObject.ItemIcon = FileSizeFormatter.ResolveFilePath(AppState.GetTheme().Controls[c].ImageFile1);
                    rObject.ShowItemIcon = true;
                }
            }
            catch (System.Exception ex)
            {
                Logger.ReportException(ex, string.Format(StringTable.Get(746946066), Type, sThisStep, ThemeFile));
            }
        }

        /// <summary>
        /// Same idea as the item icon, but with a one-entry cache. Consecutive calls with the same
        /// Type skip the search and reuse the stored path and flag, and any other Type replaces the
        /// cache.
        /// </summary>
        public static void SetThemeTouchListCategoryIcon(string Type, ref TouchListBox.TouchListItem rObject)
        {
            string sThisStep = string.Empty;
            if (_Previous_Type.Equals(Type))
            {
                rObject.CategoryIcon = _Previous_CategoryIcon;
                rObject.ShowCategoryIcon = _Previous_ShowCategoryIcon;
                return;
            }

            int c = ApplicationTheme.SearchForObject(Type);
            // Hidden until a non-empty image is found, so an entry without an image leaves the
            // category icon hidden.
            rObject.ShowCategoryIcon = false;
            try
            {
                //ImageFile1
                sThisStep = StringTable.Get(746946287);
                if (AppState.GetTheme().Controls[c].ImageFile1 != null && AppState.GetTheme().Controls[c].ImageFile1.Length != 0)
                {
                    rObject.CategoryIcon = FileSizeFormatter.ResolveFilePath(AppState.GetTheme().Controls[c].ImageFile1);
                    rObject.ShowCategoryIcon = true;
                }
            }
            catch (System.Exception ex)
            {
                _Previous_Type = string.Empty;
                Logger.ReportException(ex, string.Format(StringTable.Get(746946141), Type, sThisStep, ThemeFile));
            }

            // Stores this call's outcome so the next call with the same Type copies it instead of
            // searching.
            _Previous_Type = Type;
            _Previous_CategoryIcon = rObject.CategoryIcon;
            _Previous_ShowCategoryIcon = rObject.ShowCategoryIcon;
        }

        /// <summary>
        /// Copies the colours, fonts and all three item background images from one list box to
        /// another. Unlike the other copy methods it does not suspend layout.
        /// </summary>
        public static void CopyColorsThemeTouchListBox(ref TouchListBox from, ref TouchListBox to)
        {
            to.BackColor = from.BackColor;
            to.Font = from.Font;
            to.ForeColor = from.ForeColor;
            to.ItemBackgroundColor = from.ItemBackgroundColor;
            to.ItemBackgroundColor2 = from.ItemBackgroundColor2;
            to.ItemBackgroundColorSelected = from.ItemBackgroundColorSelected;
            to.ItemBackgroundImage = from.ItemBackgroundImage;
            to.ItemBackgroundImage2 = from.ItemBackgroundImage2;
            to.ItemBackgroundImageSelected = from.ItemBackgroundImageSelected;
            to.SubTextColor = from.SubTextColor;
            to.SubTextColorSelected = from.SubTextColorSelected;
            to.SubTextFont = from.SubTextFont;
            to.TextColor = from.TextColor;
            to.TextColorSelected = from.TextColorSelected;
        }

        /// <summary>
        /// Applies three entries, formed by appending three suffixes to Type, in order. The first
        /// sets the main font, colours and ItemBackgroundImage. The second and third both write
        /// SubTextFont, SubTextColor and ItemBackgroundColor2, so any value the third sets replaces
        /// the second's, and each sets its own image.
        /// </summary>
        public static void SetThemeTouchListBox(string Type, ref TouchListBox rObject)
        {
            string sThisStep = string.Empty;
            string sType = Type;
            try
            {
                // Type is reassigned on each pass so the catch block reports the entry that was
                // being applied when it failed.
                Type = sType + StringTable.Get(746934490);
                int c = SearchForObject(Type);

                //Font
                sThisStep = StringTable.Get(746946453);
                if (AppState.GetTheme().Controls[c].Font != null)
                {
                    rObject.Font = StringToFont(AppState.GetTheme().Controls[c].Font, rObject.Font);
                }

                //ForeColor
                sThisStep = StringTable.Get(746946446);
                if (AppState.GetTheme().Controls[c].ForeColor != null)
                {
                    rObject.ForeColor = StringToColor(AppState.GetTheme().Controls[c].ForeColor, rObject.ForeColor);
                    // Text colour follows the fore colour, and the item background below follows
                    // the back colour, so each needs only one theme field.
                    rObject.TextColor = rObject.ForeColor;
                }

                //BackColor
                sThisStep = StringTable.Get(746946303);
                if (AppState.GetTheme().Controls[c].BackColor != null)
                {
                    rObject.BackColor = StringToColor(AppState.GetTheme().Controls[c].BackColor, rObject.BackColor);
                    rObject.ItemBackgroundColor = rObject.BackColor;
                }

                //ImageFile1
                sThisStep = StringTable.Get(746946287);
                if (AppState.GetTheme().Controls[c].ImageFile1 != null && AppState.GetTheme().Controls[c].ImageFile1.Length != 0)
                {
                    // The new bitmap is created before the old one is disposed, so a missing or
                    // unreadable file throws here and leaves the current image in place.
                    Bitmap newBitmap = new Bitmap(FileSizeFormatter.ResolveFilePath(AppState.GetApplicationPath() + StringTable.Get(746930943) + AppState.GetTheme().Controls[c].ImageFile1));
                    DisposeExtensions.DisposeIfNeeded(rObject.ItemBackgroundImage);
                    rObject.ItemBackgroundImage = newBitmap;
                }

                Type = sType + StringTable.Get(746934482);
                c = SearchForObject(Type);

                //Font
                sThisStep = StringTable.Get(746946453);
                if (AppState.GetTheme().Controls[c].Font != null)
                {
                    // The fallback is the main font, not the current sub-text font. An unparsable
                    // entry therefore sets SubTextFont to the main font, and the colour steps
                    // below fall back to ForeColor and BackColor in the same way.
                    rObject.SubTextFont = StringToFont(AppState.GetTheme().Controls[c].Font, rObject.Font);
                }

                //ForeColor
                sThisStep = StringTable.Get(746946446);
                if (AppState.GetTheme().Controls[c].ForeColor != null)
                {
                    rObject.SubTextColor = StringToColor(AppState.GetTheme().Controls[c].ForeColor, rObject.ForeColor);
                }

                //BackColor
                sThisStep = StringTable.Get(746946303);
                if (AppState.GetTheme().Controls[c].BackColor != null)
                {
                    rObject.ItemBackgroundColor2 = StringToColor(AppState.GetTheme().Controls[c].BackColor, rObject.BackColor);
                }

                //ImageFile1
                sThisStep = StringTable.Get(746946287);
                if (AppState.GetTheme().Controls[c].ImageFile1 != null && AppState.GetTheme().Controls[c].ImageFile1.Length != 0)
                {
                    Bitmap newBitmap = new Bitmap(FileSizeFormatter.ResolveFilePath(AppState.GetApplicationPath() + StringTable.Get(746930943) + AppState.GetTheme().Controls[c].ImageFile1));
                    DisposeExtensions.DisposeIfNeeded(rObject.ItemBackgroundImage2);
                    rObject.ItemBackgroundImage2 = newBitmap;
                }

                // Third suffix. Besides the selected-item image, it writes the same sub-text
                // fields as the second entry, overriding them whenever its fields are present.
                Type = sType + StringTable.Get(746944940);
                c = SearchForObject(Type);

                //Font
                sThisStep = StringTable.Get(746946453);
                if (AppState.GetTheme().Controls[c].Font != null)
                {
                    rObject.SubTextFont = StringToFont(AppState.GetTheme().Controls[c].Font, rObject.Font);
                }

                //ForeColor
                sThisStep = StringTable.Get(746946446);
                if (AppState.GetTheme().Controls[c].ForeColor != null)
                {
                    rObject.SubTextColor = StringToColor(AppState.GetTheme().Controls[c].ForeColor, rObject.ForeColor);
                }

                //BackColor
                sThisStep = StringTable.Get(746946303);
                if (AppState.GetTheme().Controls[c].BackColor != null)
                {
                    rObject.ItemBackgroundColor2 = StringToColor(AppState.GetTheme().Controls[c].BackColor, rObject.BackColor);
                }

                //ImageFile1
                sThisStep = StringTable.Get(746946287);
                if (AppState.GetTheme().Controls[c].ImageFile1 != null && AppState.GetTheme().Controls[c].ImageFile1.Length != 0)
                {
                    Bitmap newBitmap = new Bitmap(FileSizeFormatter.ResolveFilePath(AppState.GetApplicationPath() + StringTable.Get(746930943) + AppState.GetTheme().Controls[c].ImageFile1));
                    DisposeExtensions.DisposeIfNeeded(rObject.ItemBackgroundImageSelected);
                    rObject.ItemBackgroundImageSelected = newBitmap;
                }
            }
            catch (System.Exception ex)
            {
                Logger.ReportException(ex, string.Format(StringTable.Get(746944932), Type, sThisStep, ThemeFile));
            }
        }

        /// <summary>
        /// Reads one fixed picture-box entry, the same Type Initialize fills with green and red,
        /// and maps BackgroundColor1 to Green and BackgroundColor2 to Red. A null or unparsable
        /// field leaves that ref colour unchanged.
        /// </summary>
        public static void SetThemeRedGreen(ref Color Red, ref Color Green)
        {
            string sThisStep = string.Empty;
            string sType = string.Empty;
            try
            {
                sType = StringTable.Get(746931467);
                int c = SearchForObject(sType);

                sThisStep = StringTable.Get(746946540);
                if (AppState.GetTheme().Controls[c].BackgroundColor1 != null)
                {
                    Green = StringToColor(AppState.GetTheme().Controls[c].BackgroundColor1, Green);
                }

                sThisStep = StringTable.Get(746946517);
                if (AppState.GetTheme().Controls[c].BackgroundColor2 != null)
                {
                    Red = StringToColor(AppState.GetTheme().Controls[c].BackgroundColor2, Red);
                }
            }
            catch (System.Exception ex)
            {
                Logger.ReportException(ex, string.Format(StringTable.Get(746945015), sType, sThisStep, ThemeFile));
            }
        }

        /// <summary>
        /// Applies an entry to a wheel. The entry's BorderColor drives the wheel's shadow colour,
        /// matching how Initialize stored it.
        /// </summary>
        public static void SetTheme_Wheel(string Type, ref iWheel rObject)
        {
            int c = SearchForObject(Type);
            string sThisStep = string.Empty;
            try
            {
                //BorderColor
                sThisStep = StringTable.Get(746945600);
                if (AppState.GetTheme().Controls[c].BorderColor != null)
                {
                    rObject.ShadowColor = StringToColor(AppState.GetTheme().Controls[c].BorderColor, rObject.ShadowColor);
                }

                //BackColor
                sThisStep = StringTable.Get(746946303);
                if (AppState.GetTheme().Controls[c].BackColor != null)
                {
                    rObject.BackColor = StringToColor(AppState.GetTheme().Controls[c].BackColor, rObject.BackColor);
                }

                //ForeColor
                sThisStep = StringTable.Get(746946446);
                if (AppState.GetTheme().Controls[c].ForeColor != null)
                {
                    rObject.ForeColor = StringToColor(AppState.GetTheme().Controls[c].ForeColor, rObject.ForeColor);
                }
            }
            catch (System.Exception ex)
            {
                Logger.ReportException(ex, string.Format(StringTable.Get(746944966), Type, sThisStep, ThemeFile));
            }
        }

        /// <summary>
        /// Linear scan of the current application theme that returns the index of the first entry
        /// whose Type equals the argument exactly.
        /// </summary>
        public static int SearchForObject(string Type)
        {
            for (int c = 0; c < AppState.GetTheme().Controls.Count; c++)
            {
                if (AppState.GetTheme().Controls[c].Type.Equals(Type))
                {
                    return c;
                }
            }
            // When no entry matches, it sets the error count, reports a fatal error and returns 0,
            // so callers go on to use the first entry. With an empty list, the callers'
            // Controls[0] throws and is caught by their own handlers.
            Logger.ErrorCount = 9;
            Logger.ReportFatalError(string.Format(StringTable.Get(746944785), Type, ThemeFile));
            return 0;
        }
    }
}
