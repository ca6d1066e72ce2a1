/*
 * Keeps the download queue behind the main window and turns the user's current setup into queued
 * downloads. The add command checks the URL, the folder and write access, copies the SetupItem
 * values into a new DLitem, rejects duplicates and appends the item. Every add and every finished
 * download then runs checkForNewDL, which starts one waiting item by priority. Because each
 * DLitem's end event leads back into checkForNewDL, downloads run one after another without a
 * separate loop.
 */
using dlytmusic.DataAccess;
using dlytmusic.Dbugns;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;


namespace dlytmusic.ViewModel
{
    //   ------------------------------ Struct ------------------------------ //

    public class MainWindowVM : ViewModelBase, INotifyPropertyChanged
    {


        #region Variaveis

        public static MainWindowVM mwinVM;
        public static MainWindow mwin;

        #endregion

        //   ------------------------------ Construtor ------------------------------ //
        #region Construtor

        public MainWindowVM() : base ()
        {
            // The SetupItem is loaded from saved settings and then repaired by validateSetup
            // before the window binds to it, so a missing folder or a bad filename is replaced
            // before the first add.
            setupitem = new SetupItem();
            setupitem.validateSetup();
            dlitems  = new ObservableCollection<DLitem>();
        }

        #endregion

        //   ------------------------------ Propriedades Publicas  ------------------------------ //

        public ObservableCollection<DLitem> dlitems { get; set; }
        public SetupItem setupitem { get; set; }

        //   ------------------------------ COMMANDS ------------------------------ //

        #region Commands

        // Botao que dar inicio ao download
        public RelayCommand AddCmd
        {
            // A new RelayCommand is built on every get; it logs the current setup and then runs
            // addcmd.
            get { return new RelayCommand(cmdparam => { Dbug.wline("-----------------------------\r\nAdding: {0}", setupitem.toString()); addcmd(); }); }
        }

        #endregion


        
        #region Add Cmd

        // Adding item to dlitems
        private void addcmd ()
        {
            // The checks run in order and stop at the first failure, each showing its message and
            // adding nothing.
            if ( !(SetupItem.okUrl ( setupitem.URL )) )
            {
                MessageBox.Show("The URL address is invalid. \n\rPlease correct it and try again.");
                return;
            }

            if (!(System.IO.Directory.Exists(setupitem.Folder)))
            {
                MessageBox.Show("That folder does not exist. \n\rPlease correct it and try again.");
                return;
            }

            if (!(FileSys.hasWriteAccessToFolder(setupitem.Folder)))
            {
                MessageBox.Show("Cannot write to that folder. \n\rPlease change it and try again.");
                return;
            }

            DLitem NW = new DLitem(this) {Filename = setupitem.Filename,
                 Folder = setupitem.Folder,
                 Formato = setupitem.Formato,
                 Qualidade = setupitem.Qualidade,
                 Prioridade = setupitem.Prioridade,
                 URL = setupitem.URL
            };
            // The end handler is attached before the item can start, so its completion reaches
            // dlitemEnds and the queue moves on.
            NW.DownloadEndsEvt += new NewWebTableRowEventHandler(dlitemEnds);

            // Seeing if the item is already in queue
            foreach (DLitem di in dlitems)
            {
                // Duplicates compare the video code from getCode rather than the raw URL, so two
                // links to the same video that differ only in extra parameters, with the same
                // filename and folder, count as the same item.
                if (di.Filename == NW.Filename && di.Folder == NW.Folder && SetupItem.getCode(di.URL) == SetupItem.getCode(NW.URL))
                {
                    MessageBox.Show("That item is already in queue.");
                    return;
                }
            }

            NW.findTitle();
            dlitems.Add(NW);
            RaisePropertyChanged("dlitems");
            // Runs after the add, so the new item starts at once if nothing is busy and it is the
            // best-priority waiting item.
            checkForNewDL();
        }

        #endregion

        #region Manipulacao da lista de itens

        // Function that removes the download from dlitems
        public void removeDlitem(DLitem dli)
        {
            // Removing does not call checkForNewDL, so it does not by itself start another
            // download.
            dlitems.Remove(dli);
        }

        // Called when a download ends, to start the next one
        public void dlitemEnds(DLitem src, DownloadEndsEventArgs ea)
        {
            Dbug.wline("dlitemEnds: {0}", src.URL);
            // Each finished download triggers the next start here, which is what chains the queue.
            checkForNewDL();
        }

        #endregion
        #region Asyncordenacao

        //Font: http://www.codeproject.com/Articles/37809/Execute-Async-Call-One-By-One

         public void checkForNewDL ()
        {

             // At most one download runs at a time, so any busy item blocks starting another.
             // Otherwise the first item in list order with priority "1" and state Waiting starts,
             // then "2", then "3". An item with any other priority text is never started.
             foreach ( DLitem dli in dlitems)
            {
                if (dli.isBusy())
                {
                    return;
                }
             }


            // Example: with A (priority "2", Waiting) before B (priority "1", Waiting) in the
            // list, this pass starts B even though A comes first.
            foreach (DLitem dli in dlitems)
            {
                if (dli.Prioridade == "1" && dli.State == DownloadState.Waiting)
                {
                    dli.startDLOperation();
                    return;
                }

            } 

            foreach (DLitem dli in dlitems)
            {
                if (dli.Prioridade == "2" && dli.State == DownloadState.Waiting)
                {
                    dli.startDLOperation();
                    return;
                }

            }

            foreach (DLitem dli in dlitems)
            {
                if (dli.Prioridade == "3" && dli.State == DownloadState.Waiting)
                {
                    dli.startDLOperation();
                    return;
                }

            }
        }

        #endregion
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copying the delegate to a local stops an unsubscribe between the null check and the
            // call from causing a null invocation; the debug line is written only when someone
            // listens.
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
        /// Public wrapper so code outside this class can raise change notifications on this view
        /// model.
        /// </summary>
        public void RaisePropertyChangedP(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        #endregion
    }
}
