/*
 * Keeps the app's shared state in public static fields that any code can read and change. At
 * startup it finds the personal data folder, loads the presets kept there, and opens the main menu
 * inside a navigation page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using PhotoManager.Views;
using PhotoManager.Services;

namespace PhotoManager
{
    public class App : Application
    {
        public static string datapath;
        public static string imageName;
        public static string newImageName;
        public static string currentPreset;
        public static Preset editingPreset = new Preset();
        /// <summary>
        /// This stays null until an App is constructed, unlike the lists around it, which start out
        /// empty.
        /// </summary>
        public static List<Preset> presetList;
        public static List<Field> fullComments = new List<Field>();
        public static List<Comment> imageVariables = new List<Comment>();
        public static List<Comment> imageComments = new List<Comment>();
        public static bool changesMade;
        public static bool moveToVariables;
        public static bool gpsEnabled;
        public static double screenWidth;
        public static double screenDensity;
        public static double microFont = 15;
        public static double smallFont = 20;
        public static double mediumFont = 25;
        public static double largeFont = 30;
        public static double hugeFont = 35;
        public static double lat;
        public static double lng;
        public static double alt;
        public static double acc;
        public static double bearing;
        public static double inclination;

        public App()
        {
            // datapath has to be set first, because it is the folder handed to LoadAllPresets on
            // the next line.
            datapath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            presetList = PresetHelpers.LoadAllPresets(datapath);
            MainPage = new NavigationPage(new MainMenu());
        }
    }
}
