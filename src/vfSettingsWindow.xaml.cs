/*
 * Settings window that fills comboBox1 with the name of each static FontWeights property and, on
 * apply, sets the chosen weight on the application's main window. Names are turned back into
 * values by reflection, so the combo text must match a property name exactly or the apply button
 * does nothing. It also exposes a font family collection that falls back to the system fonts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.IO;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Data;
using System.Collections;

namespace galmeTec
{
    public partial class vfSettingsWindow : Window
    {
        List<Brush> backBrush = new List<Brush>();
          List<String> brush_text = new List<String>();

        public vfSettingsWindow()
        {
            this.InitializeComponent();
            Assembly assem = Assembly.GetExecutingAssembly();
            string startPath = Path.GetDirectoryName(assem.CodeBase);
            System.Uri UriPath = new System.Uri(startPath);
                brush_text.Add("Green");
                brush_text.Add("Blue");
                brush_text.Add("Maroon");
                brush_text.Add("Olive");
                brush_text.Add("BlueViolet");
                brush_text.Add("OrangeRed");
                brush_text.Add("Sienna");
                brush_text.Add("DarkGray");
                brush_text.Add("LightCyan");
                brush_text.Add("Lime");
            // GetProperties returns the public static properties of FontWeights, such as Bold or
            // Normal, so each combo entry is a usable weight name.
            foreach (PropertyInfo pr in typeof(FontWeights).GetProperties())
            {
                comboBox1.Items.Add(pr.Name);
            }
        }

        private ICollection<FontFamily> _familyCollection;
        public ICollection<FontFamily> FontFamilyCollection
        {
            // Until a collection is assigned, Fonts.SystemFontFamilies is returned; assigning null
            // brings that fallback back.
            get { return _familyCollection ?? Fonts.SystemFontFamilies; }
            set { if (value != _familyCollection) _familyCollection = value; }

        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            PropertyInfo colorProp = typeof(Brushes).GetProperty(comboBox1.Text);
            this.Close();
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            PropertyInfo colorProp = typeof(FontWeights).GetProperty(comboBox1.Text);
            if (colorProp == null) return;
            // GetValue(null, null) reads the static property, and the cast holds because
            // FontWeights properties are of type FontWeight.
            Application.Current.MainWindow.FontWeight = (FontWeight)colorProp.GetValue(null, null);

        }

    }
}
