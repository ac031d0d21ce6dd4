using System;
using System.Windows.Media.Imaging;

namespace AppAttribute
{
    public static class AppInfo
    {
        static AppInfo()
        {
            InitializeApp();
        }

        internal static void InitializeApp()
        {
        }
        
        public static class Common
        {
            /// <summary>
            /// Public const values are copied into calling assemblies at compile time, so changing
            /// these requires rebuilding anything that reads them.
            /// </summary>
            public const string Version = "1.0.2.921";
            public const string PublishUrl = "http://www.downloadtool.example";
            public const string Developer = "Alex Morgan";
            /// <summary>
            /// Built by compile-time concatenation of constants, so it stays a const and follows
            /// Developer automatically.
            /// </summary>
            public const string Copyright = "Copyright © 2023 " + Developer + ". All Rights Reserved.";
        }
        public abstract class Chamongo
        {
            public const string Title = "Chamongo";
            public const string ExecuterName = "Chamongo.exe";
            public const string Description = "免费、绿色、无毒、简约、高效、安全的下载工具。";
            public const string IconPath = "pack://application:,,,/AppAttribute;component/Resource/AppMainIcon.ico";
            /// <summary>
            /// Static fields rather than consts because a BitmapImage is created at run time; they
            /// stay null until the static constructor below assigns them.
            /// </summary>
            public static BitmapImage Icon;
            public const string Logo512Path = "pack://application:,,,/AppAttribute;component/Resource/AppMainLogo@512.png";
            public static BitmapImage Logo512;
            internal static Chamongo Instance;

            static Chamongo()
            {
                Prepare();
                // If either constructor throws here, for example because the pack URI scheme is
                // not yet registered, the exception surfaces as a TypeInitializationException and
                // Chamongo stays unusable for the rest of the process.
                Icon = new BitmapImage(new Uri(IconPath, UriKind.Absolute));
                Logo512 = new BitmapImage(new Uri(Logo512Path, UriKind.Absolute));
            }
            internal static void Prepare()
            {
            }
            internal static bool IsAvailable() => true;
            internal static Chamongo GetInstance() => null;
        }
        public abstract class ChamongoDeploy
        {
            public const string Title = "Chamongo Deploy";
            public const string ExecuterName = "ChamongoDeploy.exe";
            public const string IconPath = "pack://application:,,,/AppAttribute;component/Resource/AppMainIcon.ico";
            public static BitmapImage Icon;
            private static ChamongoDeploy instance;
            static ChamongoDeploy()
            {
                Prepare();
                // Reading Chamongo.Icon forces Chamongo's static constructor to run first, so this
                // receives the already loaded bitmap instead of building a second one from
                // IconPath.
                Icon = AppInfo.Chamongo.Icon;
            }
            internal static void Prepare() { }
            internal static bool IsAvailable() => true;
            internal static ChamongoDeploy GetInstance() => null;
        }
        public abstract class ChamongoFeedback
        {
            public const string Title = "Chamongo Feedback";
            public const string ExecuterName = "ChamongoFeedback.exe";
            public const string IconPath = "pack://application:,,,/AppAttribute;component/Resource/AppMainIcon.ico";
            public static BitmapImage Icon;
            internal static ChamongoFeedback instance;
            static ChamongoFeedback()
            {
                Prepare();
                // Same shared bitmap as Chamongo, so any failure loading it there also stops this
                // type from initializing.
                Icon = AppInfo.Chamongo.Icon;
            }
            internal static void Prepare() { }
            internal static bool IsAvailable() => true;
            internal static ChamongoFeedback GetInstance() => null;
        }
        public abstract class ChamongoUpdate
        {
            public const string Title = "Chamongo Update";
            public const string ExecuterName = "ChamongoUpdate.exe";
            public const string IconPath = "pack://application:,,,/AppAttribute;component/Resource/AppMainIcon.ico";
            public static BitmapImage Icon;
            private static ChamongoUpdate instance;
            static ChamongoUpdate()
            {
                Prepare();
                Icon = AppInfo.Chamongo.Icon;
            }
            internal static void Prepare() { }
            internal static bool IsAvailable() => true;
            internal static ChamongoUpdate GetInstance() => null;
        }
        public abstract class ChamongoUtility
        {
            public const string Title = "Chamongo Utility";
            public const string ExecuterName = "ChamongoUtility.exe";
            public const string IconPath = "pack://application:,,,/AppAttribute;component/Resource/AppMainIcon.ico";
            public static BitmapImage Icon;
            private static ChamongoUtility instance;
            static ChamongoUtility()
            {
                // Takes the shared icon from Chamongo as well, so it depends on Chamongo's static
                // constructor succeeding.
                Icon = AppInfo.Chamongo.Icon;
            }
            internal static bool IsAvailable() => true;
            internal static ChamongoUtility GetInstance() => null;
        }
    }
}
