/*
 * DLitem is one queued YouTube audio download: it holds the URL and output options, tracks
 * progress, and turns its DownloadState into the visibility of four buttons. startDLOperation runs
 * youtube-dl.exe on a BackgroundWorker and parses its standard output line by line into progress
 * reports. The ProgressChanged handler turns those reports into Progresso and the Converting
 * state, and RunWorkerCompleted sets Done and Result and raises DownloadEndsEvt. findTitle fetches
 * the video page on a separate worker and reads the page title into Title. The commands act on the
 * worker and remove the item through the parent's removeDlitem.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.IO;
using System.Reflection;
using System.Net;
using System.Text;
using System.Globalization;
using System.Threading;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Security.AccessControl;
using System.Security.Principal;
using dlytmusic.Dbugns;
using dlytmusic.DataAccess;
using dlytmusic.ViewModel;
using dlytmusic.ExtensionMethods;

namespace dlytmusic.ViewModel
	{
	public class DLitem : ViewModelBase, INotifyPropertyChanged
		{
		#region Constructor
		/// <summary>
		/// Owning view model; the Cancel, Open folder and Clear commands all remove this item from
		/// it.
		/// </summary>
		MainWindowVM Parent;
		public DLitem (MainWindowVM aParent)
			{
			this.Parent = aParent;
			this.Prioridades = new ObservableCollection<string> { "1", "2", "3" };
			// Prioridade is still null in a new object, so it always starts at "2", the middle
			// entry of Prioridades.
			this.Prioridade = String.IsNullOrWhiteSpace (this.Prioridade) ? "2" : this.Prioridade;
			// Assigning through the State setter also sets the initial button visibilities.
			this.State = DownloadState.Waiting;
			this.Progresso = 0;
			this.Title = "[Fetching title...]";
			pbIndeterminate = false;
			RaisePropertyChanged ("pbIndeterminate");
			Result = null;
			RaisePropertyChanged ("Result");
			}
		#endregion // Constructor
		/// <summary>
		/// Worker created by the latest startDLOperation call; the Cancel command reads its IsBusy
		/// and CancellationPending.
		/// </summary>
		BackgroundWorker backworker;
		public event NewWebTableRowEventHandler DownloadEndsEvt;
		public string Title { get; set; }
		public string URL { get; set; }
		public string Filename { get; set; }
		public string Folder { get; set; }
		public string Qualidade { get; set; }
		public string Formato { get; set; }
		public int Progresso { get; set; }
		public bool pbIndeterminate { get; set; }
		public ObservableCollection<string> Prioridades { get; set; }
		public string Prioridade { get; set; }
		/// <summary>
		/// Only Downloading and Converting count as busy; Waiting and Done both return false.
		/// </summary>
		public bool isBusy ()
			{
			if (this.State == DownloadState.Waiting || this.State == DownloadState.Done)
				return false;
			return true;
			}
		DownloadState _State;
		public DownloadState State {
			get { return _State; }
			// The setter raises change notifications for the four button visibilities but not for
			// "State", so callers raise "State" themselves, as startDLOperation and its handlers
			// do.
			set {
				_State = value;
				Dbug.wline ("state is {0}", value);
				switch (_State) {
					case DownloadState.Waiting:
						// cancel stays visible because some youtube videos have 
						// more than one audio track and avconv gets stuck waiting
						// for user input (which doesn't work) 
						// this way cancel will stop dl process so it doesn't linger
						this.ButtonCancel_Visibility = Visibility.Visible;
						this.ButtonStartNow_Visibility = Visibility.Visible;
						this.ButtonOpenFolder_Visibility = Visibility.Collapsed;
						this.ButtonClear_Visibility = Visibility.Collapsed;
						break;
					case DownloadState.Downloading:
						this.ButtonCancel_Visibility = Visibility.Visible;
						this.ButtonStartNow_Visibility = Visibility.Collapsed;
						this.ButtonOpenFolder_Visibility = Visibility.Collapsed;
						this.ButtonClear_Visibility = Visibility.Collapsed;
						break;
					case DownloadState.Converting:
						this.ButtonCancel_Visibility = Visibility.Visible;
						this.ButtonStartNow_Visibility = Visibility.Collapsed;
						this.ButtonOpenFolder_Visibility = Visibility.Collapsed;
						this.ButtonClear_Visibility = Visibility.Collapsed;
						break;
					case DownloadState.Done:
						this.ButtonCancel_Visibility = Visibility.Collapsed;
						this.ButtonStartNow_Visibility = Visibility.Collapsed;
						this.ButtonOpenFolder_Visibility = Visibility.Visible;
						this.ButtonClear_Visibility = Visibility.Visible;
						break;
					}
				RaisePropertyChanged ("ButtonCancel_Visibility");
				RaisePropertyChanged ("ButtonStartNow_Visibility");
				RaisePropertyChanged ("ButtonOpenFolder_Visibility");
				RaisePropertyChanged ("ButtonClear_Visibility");
				}
			}
		public Visibility ButtonCancel_Visibility { get; set; }
		public Visibility ButtonStartNow_Visibility { get; set; }
		public Visibility ButtonOpenFolder_Visibility { get; set; }
		public Visibility ButtonClear_Visibility { get; set; }
		public FileInfo Result { get; set; }
		/// <summary>
		/// Each read builds a new RelayCommand bound to this item.
		/// </summary>
		public RelayCommand ButtonStartNowCmd {
			get {
				return new RelayCommand (cmdparam => {
					Dbug.wline ("------ButtonStartNowCmd------");
					this.startDLOperation ();
					}
				);
				}
			}
		public RelayCommand ButtonCancelCmd {
			get {
				return new RelayCommand (cmdparam => {
					Dbug.wline ("-----ButtonCancelCmd-------");
					// CancelAsync only sets CancellationPending; the DoWork loop sees it between
					// output lines, kills youtube-dl and marks the result cancelled. The item is
					// removed whether or not a worker was running.
					if (this.backworker != null && this.backworker.IsBusy && ! this.backworker.CancellationPending) {
						this.backworker.CancelAsync ();
						}
					Parent.removeDlitem (this);
					}
				);
				}
			}
		public RelayCommand ButtonOpenFolderCmd {
			get {
				return new RelayCommand (cmdparam => {
					Dbug.wline ("------ButtonOpenFolderCmd------");
					var explorerexe = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.Windows), "explorer.exe");
					// A null Result means the finished run reported no destination file, so it is
					// treated as a failed download.
					if (this.Result != null)
						Process.Start (explorerexe, "/n, /e, /select,  \"" + this.Result.FullName + "\"");
					else
						this.askErrUpdateYoutube_dl ();
					// remove from list
					Parent.removeDlitem (this);
					}
				);
				}
			}
		void askErrUpdateYoutube_dl ()
			{
			var msgdialog = MessageBox.Show ("An error occurred in the download. Update youtube-dl.exe?", "Update", MessageBoxButton.YesNo);
			if (msgdialog == MessageBoxResult.Yes) {
				var cmdexeParams = "/C youtube-dl.exe -U";
				Process.Start ("CMD.exe", cmdexeParams);
				}
			}
		public RelayCommand ButtonClearCmd {
			get {
				return new RelayCommand (cmdparam => {
					Dbug.wline ("------ButtonClearCmd------");
					Parent.removeDlitem (this);
					// remove from list
					}
					);
				}
			}
		/// <summary>
		/// Always removes double quotes, and also all whitespace when allowSpaces is false, so a
		/// value cannot close the quoted -o path early. For example, a"b c gives "abc" with false
		/// and "ab c" with true; null is returned unchanged.
		/// </summary>
		static string stripArg (string s, bool allowSpaces)
			{
			if (s == null)
				return s;
			return Regex.Replace (s, allowSpaces ? "\"" : "[\"\\s]", "");
			}
		public void startDLOperation ()
			{
			using (this.backworker = new BackgroundWorker ()) {
				this.backworker.WorkerReportsProgress = true;
				this.backworker.WorkerSupportsCancellation = true;
				this.backworker.DoWork += new DoWorkEventHandler ((s, a) => {
					var bcw = s as BackgroundWorker; //BackgroundWorker calling here
					// The order is fixed by the ArrayList built in startDLOperation: code, format,
					// quality, file name, folder.
					var args = a.Argument as ArrayList;
					string wid = args [0] as string;
					string formato = args [1] as string;
					string quali = args [2] as string;
					string fname = args [3] as string;
					string folder = args [4] as string;
					FileInfo destFile = null;
					// youtube-dl.exe is looked up in the directory of the entry assembly.
					var exefullpath = Assembly.GetEntryAssembly ().Location;
					var exeFI = new FileInfo (exefullpath);
					var youtubedlExe = Path.Combine (exeFI.DirectoryName, "youtube-dl.exe");
					// With code abc, format mp3, quality 0, folder C:\Music and name song, the
					// output option becomes -o "C:\Music\song.%(ext)s", where youtube-dl fills in
					// %(ext)s with the file extension.
					var myargs = " --max-quality mp4 http://www.youtube.com/watch?v=" + stripArg (wid, false) + " -x --audio-format " + stripArg (formato, false) + " --audio-quality " + stripArg (quali, false) + " --restrict-filenames -o \"" + stripArg (folder, true) + @"\" + stripArg (fname, true) + ".%(ext)s\"";
					// Redirecting standard output requires UseShellExecute to be false; the output
					// is what drives progress.
					var startinfo = new ProcessStartInfo (youtubedlExe, myargs) { WindowStyle = ProcessWindowStyle.Hidden, CreateNoWindow = true, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = false };
					Dbug.wline ("args: {0}", myargs);
					using (Process youtubedl = Process.Start (startinfo)) {
						using (StreamReader sr = youtubedl.StandardOutput) {
							// Cancellation is checked only between lines, so it waits until the
							// current ReadLine returns.
							while (! sr.EndOfStream) {
								if (bcw.CancellationPending)
									break;
								string line = sr.ReadLine ();
								Dbug.wline (line);
								// [youtube] 
								// [download] 0.0% 
								// [ffmpeg]
								var valores = line.Split (new char[]{ ' ' }, StringSplitOptions.RemoveEmptyEntries);
								// Lines with fewer than two tokens are skipped.
								if (valores.Length >= 2) {
									string s1 = valores [0];
									string s2 = valores [1];
									switch (s1) {
									// The tag goes out as UserState; ProgressChanged uses
									// "[ffmpeg]" to switch to Converting.
									case "[youtube]":
										bcw.ReportProgress (0, s1);
										break;
									case "[download]":
										// Drops the "%" and the decimals: "45.3%" gives 45, "100%"
										// gives 100. A parse failure reports 0.
										if (s2 [s2.Length - 1] == '%') {
											var str2 = s2.Substring (0, s2.Length - 1);
											var prog = 0;
											try {
												prog = (int) double.Parse (str2, CultureInfo.InvariantCulture);
												} catch (Exception) {
												Dbug.wline ("Could not read int");
												}
											bcw.ReportProgress (prog, s1);
											}
										break;
									case "[ffmpeg]":
										bcw.ReportProgress (100, s1);
										// "[ffmpeg] Destination: " is 8 + 1 + 12 + 1 = 22
										// characters, so Substring(22) leaves only the output
										// path.
										if (s2 == "Destination:")
											destFile = new FileInfo (line.Substring (22));
										break;
									case "Deleting":
										bcw.ReportProgress (100, s1);
										break;
									default:
										// Any other tag reports -1, which ProgressChanged copies
										// straight into Progresso.
										bcw.ReportProgress (-1, s1);
										break;
										}
									}
								}
							// The process is killed only after the read loop has been left because
							// of cancellation.
							if (bcw.CancellationPending) {
								youtubedl.Kill ();
								youtubedl.Close ();
								}
							}
						}
					// Setting Cancel makes RunWorkerCompleted see Cancelled, so the Done branch is
					// skipped.
					if (bcw.CancellationPending) {
						a.Cancel = true;
						return;
						}
					bcw.ReportProgress (100, "");
					Thread.Sleep (10);
					// destFile stays null if no Destination line was seen, which the completed
					// handler treats as an error.
					a.Result = destFile;
					}
				);
				// BackgroundWorker raises this through the synchronization context captured at
				// RunWorkerAsync, so the handler may update bound properties.
				this.backworker.ProgressChanged += new ProgressChangedEventHandler ((s, a) => {
					this.Progresso = a.ProgressPercentage;
					this.RaisePropertyChanged ("Progresso");
					var uss = a.UserState as string;
					// The ffmpeg step reports no percentage, so the bar switches to indeterminate.
					// Only the Downloading to Converting transition happens here.
					if (this.State == DownloadState.Downloading && uss == "[ffmpeg]") {
						this.State = DownloadState.Converting;
						this.RaisePropertyChanged ("State");
						this.pbIndeterminate = true;
						this.RaisePropertyChanged ("pbIndeterminate");
						}
					}
				);
				this.backworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler ((s, a) => {
					// This is the success path, where the worker was neither cancelled nor threw.
					if (! a.Cancelled && a.Error == null) {
						this.State = DownloadState.Done;
						this.RaisePropertyChanged ("State");
						this.DownloadEndsEvt (this, new DownloadEndsEventArgs () { wascanceled = false, waserror = false });
						this.Result = a.Result as FileInfo;
						this.RaisePropertyChanged ("Result");
						if (this.Result == null)
							this.askErrUpdateYoutube_dl ();
						}
					else {
						// A failed download ends as Done with no Result, so it no longer blocks the
						// queue, and its Open folder button offers the youtube-dl update.
						if (a.Error != null) {
							this.State = DownloadState.Done;
							this.RaisePropertyChanged ("State");
							}
						// A cancelled run leaves State as it was and only reports the
						// cancellation.
						this.DownloadEndsEvt (this, new DownloadEndsEventArgs () { wascanceled = a.Cancelled, waserror = a.Error != null });
						}
					// Runs on every outcome, so the bar never stays indeterminate.
					this.pbIndeterminate = false;
					this.RaisePropertyChanged ("pbIndeterminate");
					}
				);
				// State must already be Downloading before the worker starts, or the check for
				// "[ffmpeg]" in ProgressChanged never matches.
				this.State = DownloadState.Downloading;
				this.RaisePropertyChanged ("State");
				// The first element is whatever SetupItem.getCode returns for URL.
				this.backworker.RunWorkerAsync (new ArrayList () { SetupItem.getCode (this.URL), this.Formato, this.Qualidade, this.Filename, this.Folder });
				}
			}
		/// <summary>
		/// Title stays at its placeholder until this worker completes; if nothing matches, it is
		/// set to an empty string.
		/// </summary>
		public void findTitle ()
			{
			using (var bwTitle = new BackgroundWorker () { WorkerReportsProgress = true, WorkerSupportsCancellation = true }) {
				bwTitle.DoWork += new DoWorkEventHandler ((s, a) => {
					string requestURL = a.Argument as string;
					string reply = "";
					bool gotreply = false;
					try {
						using (var wc = new BEWebClient (60000)) {
							wc.Headers.Add (HttpRequestHeader.Accept, "text/plain");
							wc.Headers.Add (HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");
							wc.Headers.Add (HttpRequestHeader.UserAgent, dlytmusic.Properties.Resources.HttpUserAgentToUse);
							// gotreply is set even when reading Result throws, so the wait loop
							// below ends early instead of running the full 60 s.
							wc.DownloadDataCompleted += new DownloadDataCompletedEventHandler ((complsender, ddea) => {
								try {
									reply = Encoding.UTF8.GetString (ddea.Result);
									} catch (Exception ex) {
									Dbug.wline ("EXCEPT->findTitle: Requested {0}\n\tand got exception {1} {2} {3}", requestURL, ex.GetType (), ex.Message, ex.StackTrace);
									}
								gotreply = true;
								}
							);
							Dbug.wline ("Will request {0}", requestURL);
							wc.DownloadDataWithEvents (requestURL);
							// Waits until the request ends, at most 600 × 100 ms = 60 s, the
							// client's timeout. A failed request leaves reply empty.
							for (int i = 0; i < 600 && ! gotreply; i++)
								Thread.Sleep (100);
							}
						} catch (Exception ex) {
						Dbug.wline ("Could not findTitle: {0}: {1}: {2}", ex.GetType (), ex.Message, ex.StackTrace);
						}
					// .+ is greedy, so "<title>My Song - YouTube</title>" yields "My Song". With
					// an empty reply there is no match and vrx stays empty.
					var vrex = new Regex (@"<title>(?<titulo>.+)\s-\sYouTube</title>");
					var vrx = "";
					if (vrex.IsMatch (reply)) {
						MatchCollection mc = vrex.Matches (reply);
						vrx = mc [0].Groups ["titulo"].Value;
						}
					Dbug.wline ("Got titulo {0}", vrx);
					a.Result = vrx;
					}
				);
				bwTitle.ProgressChanged += new ProgressChangedEventHandler ((s, a) => {
					Dbug.wline ("findTitle {0} %", a.ProgressPercentage);
					}
				);
				bwTitle.RunWorkerCompleted += new RunWorkerCompletedEventHandler ((s, a) => {
					// Error is not checked; a worker exception would surface when reading Result.
					if (! a.Cancelled) {
						Title = a.Result as string;
						this.RaisePropertyChanged ("Title");
						}
					}
					);
				Dbug.wline ("Sending to title worker {0}", this.URL);
				bwTitle.RunWorkerAsync (this.URL);
				}
			}
		/// <summary>
		/// DLitem lists INotifyPropertyChanged itself, so bindings subscribe to this event rather
		/// than the one in ViewModelBase; RaisePropertyChanged raises only this one.
		/// </summary>
		public new event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged (PropertyChangedEventArgs e)
			{
			if (this.PropertyChanged != null)
				this.PropertyChanged (this, e);
			}

		protected void RaisePropertyChanged (string propertyName)
			{
			this.OnPropertyChanged (new PropertyChangedEventArgs (propertyName));
			}

		/// <summary>
		/// Public entry point so other classes can raise change notifications for this item.
		/// </summary>
		public void RaisePropertyChangedP (string propertyName)
			{
			this.RaisePropertyChanged (propertyName);
			}
		}
	}
