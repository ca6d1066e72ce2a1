/*
 * Holds the download options the user edits before adding an item: URL, filename, folder, quality,
 * format and priority. Each property setter stores its value in a backing field and in the
 * matching user-scoped entry of Settings.Default, and the constructor reads those entries back,
 * applying defaults for a blank format, priority or quality. validateSetup then repairs the folder
 * and filename and reduces the URL to its plain watch form. The static URL helpers share one
 * pattern, so trimUrl, getCode and okUrl agree on what counts as a valid link.
 */
using dlytmusic.DataAccess;
using dlytmusic.Dbugns;
using dlytmusic.Properties;
using System;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace dlytmusic.ViewModel
{
    public class SetupItem : ViewModelBase, INotifyPropertyChanged
    {
        #region private strings

        /// <summary>
        /// Backing fields for the properties below; assigning them directly skips the write to
        /// Settings.Default.
        /// </summary>
        public string _URL;
        public string _Filename;
        public string _Folder;
        public string _Qualidade;
        public string _Formato;
        public string _Prioridade;

        #endregion
        #region Public Properties

        // URL
        public  string URL
        { 
           get { return _URL; }
            set
            {
                // The chained assignment stores the value in the field and in the saved setting;
                // none of these setters raises a change notification, so a bound view sees a new
                // value only when RaisePropertyChanged is called.
                Settings.Default.Setup_URL = _URL = value;
            }
        }


        //Filename
        public string Filename
        { 
           get { return _Filename; }
            set
            {
                Settings.Default.Setup_Filename = _Filename = value;
            }
        }

        //Folder
        public string Folder
        { 
           get { return _Folder; }
            set
            {
                Settings.Default.Setup_Folder = _Folder = value;
            }
        }

        // Combobox Qualidade
        public ObservableCollection<string> Qualidades { get; set; }

        /// <summary>
        /// Quality is not checked against Qualidades, so any text read from settings is kept.
        /// </summary>
        public string Qualidade
        {
            get { return _Qualidade; }
            set

            {
                Settings.Default.Setup_Qualidade = _Qualidade = value;
            }
        }

        // Combobox Formatos
        public ObservableCollection<string> Formatos { get; set; }
        public string Formato
        {
            get { return _Formato; }
            set
            {
                Settings.Default.Setup_Formato = _Formato = value;
            }
        }

        // Combobox Prioridades
        public ObservableCollection<string> Prioridades { get; set; }
        public string Prioridade
        {
            get { return _Prioridade; }
            set
            {
                Settings.Default.Setup_Prioridade = _Prioridade = value;
            }
        }

        #endregion

        #region Construtor

        public SetupItem() : base()
        {
            // Assigning through the setters writes each loaded value straight back to
            // Settings.Default.
            URL = Settings.Default.Setup_URL;
            Filename = Settings.Default.Setup_Filename;
            Folder = Settings.Default.Setup_Folder;

            Formatos = new ObservableCollection<string>{
                "best",
                "aac",
                "vorbis",
                "mp3",
                "m4a",
                "opus",
                "wav"
            };
            Formato = Settings.Default.Setup_Formato;
            // A blank saved format, such as the empty setting default, falls back to "mp3"; the
            // fallback goes through the setter and so also becomes the saved value.
            Formato = String.IsNullOrWhiteSpace(Formato) ? "mp3" : Formato;

            Prioridades = new ObservableCollection<string>{
                "1",
                "2",
                "3"
            };
            Prioridade = Settings.Default.Setup_Prioridade;
            // Priority defaults to "2", the middle of the three values checkForNewDL will start.
            Prioridade = String.IsNullOrWhiteSpace(Prioridade) ? "2" : Prioridade;

            Qualidades = new ObservableCollection<string>{
                "32K",
                "40K",
                "48K",
                "56K",
                "64K",
                "80K",
                "96K",
                "112K",
                "128K",
                "160K",
                "192K",
                "224K",
                "256K",
                "320K"
            };
            Qualidade = Settings.Default.Setup_Qualidade;
            Qualidade = String.IsNullOrWhiteSpace(Qualidade) ? "160K" : Qualidade;

        }

        #endregion
       #region Commands

        // Botao que troca a pasta de destino
        public RelayCommand ChangeFolder
        {
            get { return new RelayCommand(cmdparam=> { changeFolderDialog(); }); }
        }

        #endregion

        #region Dialog
            //Funcao que chama o dialogo para escolher a pasta de saida
            private void changeFolderDialog()
        {
            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                fbd.Description = "Select a folder to save the file in";
                // Opens on the current folder, or on the user's Music folder when that one is
                // blank, invalid or missing.
                fbd.SelectedPath = getValidMusicFolder(Folder);
                fbd.ShowNewFolderButton = true;
                DialogResult result = fbd.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // The Folder setter raises nothing, so the notification is raised here for the
                    // view to show the new path.
                    Folder = fbd.SelectedPath; RaisePropertyChanged("Folder");
                }
            }
        }
        #endregion
        #region Aux Functions

            // validating and trimming content of setupitem

            public void validateSetup()
        {
            Folder = getValidMusicFolder(Folder);

            // A filename that is blank or holds any character invalid in file names is replaced as
            // a whole by the template, not cleaned.
            if (String.IsNullOrWhiteSpace(Filename) || Filename.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                Filename = "%(title)s-%(id)s";
            }

            // trimUrl needs a non-null string, since Regex.IsMatch throws ArgumentNullException on
            // null.
            URL = trimUrl(URL);
        }

        // Seleciona uma pasta em "C:\Users\USER\Music".
        public static string getValidMusicFolder(string folderpath)
        {
            string ret = folderpath;
            // Input is kept only when it is non-blank, has no invalid path characters and names an
            // existing directory; every other case returns the current user's Music folder.
            if (!String.IsNullOrWhiteSpace(folderpath) && folderpath.IndexOfAny(Path.GetInvalidPathChars()) == -1)
            {
                if (!Directory.Exists(folderpath))
                {
                    ret = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
                }
            }
            else
            {
                ret = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
            }

            return ret;
        }


        // remove trecho do URL inutil: 
        //   http://y<resto de coisas>outubePTOAYR&index=6&t=21s
        //   https://www.youtube.com/watch?v=ndeUcNgaa74&
        // para 
        //  
        //  a forma normal 
        //  https://www.youtube.com/watch?v=ndeUcNgaa74 
        public static string trimUrl(string s)
        {
            // The scheme is optional and letters match in either case through character classes,
            // but the host must be the www form. The greedy .+ takes as much as it can, so when
            // several v= parameters appear the last one wins, and the code is any 11 characters.
            // Example: the host followed by "watch?v=abcdefghijk&t=21s" gives code "abcdefghijk",
            // and the result is the prefix below plus that code.
            Regex rex = new Regex("^(?:[hH][tT][tT][pP][sS]?:\\/\\/)?(?:(?:[wW][wW][wW]\\.[yY][oO][uU][tT][uU][bB][eE]\\.[cC][oO][mM]\\/)).+[&\\?]v=(?<code>.{11})");

            // Without a match this prefix is returned alone; it has no code, so okUrl rejects it
            // later.
            string ret = "https://www.youtube.com/watch?v=";
            
            if (rex.IsMatch(s))
            {
                MatchCollection mc = rex.Matches(s);
                ret += mc[0].Groups["code"].Value;
            }
            return ret;
        }



        // pegando o codigo do URL
        public static string getCode(string s)
        {
            Regex rex = new Regex("^(?:[hH][tT][tT][pP][sS]?:\\/\\/)?(?:(?:[wW][wW][wW]\\.[yY][oO][uU][tT][uU][bB][eE]\\.[cC][oO][mM]\\/)).+[&\\?]v=(?<code>.{11})");

            // Stays null when the URL does not match.
            string ret = null;

            if (rex.IsMatch(s))
                {
                    MatchCollection mc = rex.Matches(s);
                    ret = mc[0].Groups["code"].Value;
                }
            
            return ret;
        }


        //Verifica se a url é boa
        public static bool okUrl(string s)
        {
            Regex rex = new Regex("^(?:[hH][tT][tT][pP][sS]?:\\/\\/)?(?:(?:[wW][wW][wW]\\.[yY][oO][uU][tT][uU][bB][eE]\\.[cC][oO][mM]\\/)).+[&\\?]v=(?<code>.{11})");

            // Uses the same pattern as trimUrl and getCode, so any URL accepted here yields a code
            // from getCode.
            return rex.IsMatch(s);
        }

        #endregion
        #region Info output

        public string toString ()
        {
            // Summary of all six options, written to the debug log by AddCmd when an item is
            // added.
            return String.Format("URL: {0}, Filename: {1}, \nFolder: {2}, \nQualidade: {3}, Formato: {4}, Prioridade: {5}",URL, Filename, Folder, Qualidade, Formato, Prioridade);
        }

        #endregion
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
                Dbug.wline("raised " + e.PropertyName);
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Public wrapper so other classes can raise change notifications on this setup, for
        /// example after assigning a backing field directly.
        /// </summary>
        public void RaisePropertyChangedP(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        #endregion
    }
}
