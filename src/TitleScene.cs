/*
 * Runs the title screen as a state machine that is invoked once per frame. Start hands off to
 * Terms, Terms to Verify, Verify to Login, and Login leaves for the next scene. Each handler
 * checks m_State.step with separate ifs, so several steps can run in one frame, while network and
 * popup callbacks move step forward later. Step -1 parks a state until the tap handler restarts
 * it, and the static Tap flags decide which states park. Verify compares a saved package list with
 * the server catalog, downloads what differs one package per round, then reloads assets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InfinityCode;

[AddComponentMenu("Scripts/Game Main/Title Scene/Title Scene")]
public class TitleScene : BaseBehaviour
{
	private enum TitleState
	{
		Start,
		Terms,
		Verify,
		Login,
	}

	private const string SceneID = "Title";
	/// <summary>
	/// These are static so they survive the scene reset in Change; each true flag makes its state
	/// wait at step -1 for a tap instead of running on.
	/// </summary>
	private static bool TapLogin = true;
	private static bool TapTerms = false;
	private static bool TapVerify = false;

	private StateMachine<TitleState> m_State;
	private bool m_FirstLogin;

	private Dictionary<string, int> m_DownloadList;
	private AssetBundleCatalog m_DownloadCatalog;
	private DownloadInfo m_DownloadContents;
	private int m_DownloadNum;
	private int m_DownloadRetry;

	[SerializeField] TitleDownload m_Download;

	protected override void OnStart()
	{
		AudioService.Play(AudioLabel.BgmTitle, AudioPlay.IsStopped);
		UIController.Hide();

		PopupController.Release();
		m_Download.Hide();

		m_FirstLogin = true;

		m_State = new StateMachine<TitleState>();
		m_State.Regist(TitleState.Start, OnUpdateStart);
		m_State.Regist(TitleState.Terms, OnUpdateTerms);
		m_State.Regist(TitleState.Verify, OnUpdateVerify);
		m_State.Regist(TitleState.Login, OnUpdateLogin);

		m_State.Start(TitleState.Start);
	}

	protected override void OnUpdate()
	{
		m_State.Invoke();
	}

	private void OnUpdateStart()
	{
		m_State.Start(TitleState.Terms);
		// Parks Terms for a tap when flagged or when terms are not yet accepted, so the EULA only
		// appears after a tap.
		if(TapTerms || GlobalInstance.user.terms == false) m_State.step = -1;
	}

	private void OnUpdateTerms()
	{
		if(m_State.step == 0)
		{
			// Step 1 waits for the URL request and the EULA popup; accepting saves the profile and
			// jumps to 2, while declining or a failed request parks at -1.
			if(GlobalInstance.user.terms == false)
			{
				m_State.step = 1;
				NetworkService.APIGetURL(
				() => { PopupController.ShowEULA(() => { GlobalInstance.user.terms = true; SaveService.Save(SaveType.Profile); TapVerify = false; m_State.step = 2; }, () => { m_State.step = -1; }); },
				() => { NetworkService.OpenFailed(() => { m_State.step = -1; }); });
			}
			else
			{
				m_State.step = 2;
			}
		}
		if(m_State.step == 1) { }
		// There is no else between steps, so accepted terms reach step 2 and enter Verify in the
		// same frame.
		if(m_State.step == 2)
		{
			m_State.Start(TitleState.Verify);
			if(TapVerify) m_State.step = -1;
		}
	}

	private void OnUpdateVerify()
	{
		if(m_State.step == 0)
		{
			// Step 1 holds while the catalog request is in flight, and its callbacks choose the
			// next step.
			m_State.step = 1;

			m_DownloadCatalog = null;
			m_DownloadContents = null;
			m_DownloadNum = 0;
			m_DownloadRetry = 0;

			SaveService.Load(SaveType.Download);
			m_DownloadList = GlobalInstance.Utility.DownloadList();
			foreach(KeyValuePair<string, int> each in m_DownloadList)
			{
				// The cache path is the first character of the name followed by the name, so
				// "maid01" becomes "m/maid01".
				string filename = each.Key[0] + "/" + each.Key;
				if(StorageService.FileExists(filename, StorageDocument.Cache) == false)
				{
					// If any listed package is missing from the cache, the saved version is
					// replaced with "0" before it is sent with the catalog request.
					GlobalInstance.download.version = "0";
					break;
				}
			}

			NetworkService.busySilent = true;
			NetworkService.APIDownloadCatalog(GlobalInstance.download.version, () =>
			{
				NetworkService.busyAuto = true;
				NetworkService.ParamDownloadCatalog param = NetworkService.GetParameter<NetworkService.ParamDownloadCatalog>();

				// Status 0 skips to the asset reload, 1 brings a catalog, and 10 shows the version
				// popup; any other status leaves step at 1.
				if(param.status == 0)
				{
					m_State.step = 5;
				}
				else if(param.status == 1)
				{
					m_DownloadCatalog = new AssetBundleCatalog(param.catalog);

					m_DownloadContents = new DownloadInfo();
					m_DownloadContents.version = param.contents;
					List<string> downloadname = new List<string>();
					List<int> downloadversion = new List<int>();
					List<int> downloadvalid = new List<int>();
					List<string> downloadhash = new List<string>();
					List<string> downloadtag = new List<string>();
					foreach(AssetBundleCatalog.PackageInfo each in m_DownloadCatalog.packages)
					{
						bool download = false;

						// A package is queued when it is absent from the saved list, its version
						// code differs, or its file is missing from the cache.
						if(m_DownloadList.ContainsKey(each.name) == false) download = true;
						else
						{
							string filename = each.name[0] + "/" + each.name;
							if(m_DownloadList[each.name] != each.version.code) download = true;
							else if(StorageService.FileExists(filename, StorageDocument.Cache) == false) download = true;
						}

						if(download)
						{
							downloadname.Add(each.name);
							downloadversion.Add(each.version.code);
							downloadvalid.Add(each.valid);
							downloadhash.Add(each.hash);
							downloadtag.Add(each.version.name);
						}
					}
					// These five parallel arrays are all indexed by m_DownloadNum in step 3.
					m_DownloadContents.packagename = downloadname.ToArray();
					m_DownloadContents.packageversion = downloadversion.ToArray();
					m_DownloadContents.packagevalid = downloadvalid.ToArray();
					m_DownloadContents.packagehash = downloadhash.ToArray();
					m_DownloadContents.packagetag = downloadtag.ToArray();

					m_State.step = 2;
				}
				else if(param.status == 10)
				{
					m_State.step = -1;
					PopupController.ShowVersion(() => { MarketStore.Open(); });
				}
			},
			() =>
			{
				NetworkService.busyAuto = true;
				m_State.step = -1;
				NetworkService.OpenFailed(null);
			});
		}
		if(m_State.step == 1) { }
		if(m_State.step == 2)
		{
			m_State.step = 3;
			// Step 2 is the loop head: it moves to 3 while packages remain, and to 5 once all are
			// stored or when no catalog came.
			if(m_DownloadContents == null || m_DownloadNum >= m_DownloadContents.packagename.Length) m_State.step = 5;
		}
		if(m_State.step == 3)
		{
			m_State.step = 4;

			if(m_Download.gameObject.activeSelf == false) m_Download.Show();

			// With 2 of 5 packages done, the gauge shows 0.4 and the label shows 40%.
			m_Download.amount = m_DownloadNum / (float)m_DownloadContents.packagename.Length;

			int dlver = m_DownloadContents.packageversion[m_DownloadNum];
			string dlpkg = m_DownloadContents.packagename[m_DownloadNum];
			int dlvalid = m_DownloadContents.packagevalid[m_DownloadNum];
			string dlhash = m_DownloadContents.packagehash[m_DownloadNum];
			string dltag = m_DownloadContents.packagetag[m_DownloadNum];

			NetworkService.APIDownloadPackage(dltag, dlpkg, () =>
			{
				NetworkService.ParamDownloadPackage param = NetworkService.GetParameter<NetworkService.ParamDownloadPackage>();
				bool hashmatch = true;
				// Success returns to step 2, but m_DownloadNum advances only after a verified,
				// written file, so a bad hash or a failed write retries the same package.
				m_State.step = 2;
				// The hash is checked only when the catalog gives a positive valid length and a
				// non-empty hash.
				if(dlvalid > 0 && string.IsNullOrEmpty(dlhash) == false)
				{
					string servhash = AssetBundleCatalog.CRC(param.package, dlvalid);
					hashmatch = AssetBundleCatalog.Validation(servhash, dlhash, dlvalid);
					if(hashmatch == false)
					{
						m_DownloadRetry++;
						// m_DownloadRetry counts consecutive failures of one package; the fourth
						// parks the state at -1 with an error popup.
						if(m_DownloadRetry > 3)
						{
							m_State.step = -1;
							NetworkService.OpenFileCollapse(() => { m_Download.Hide(); });
						}
					}
				}
				if(hashmatch)
				{
					string filename = dlpkg[0] + "/" + dlpkg;

					bool filewrite = StorageService.FileWrite(filename, StorageDocument.Cache, param.package);
					if(filewrite)
					{
						m_DownloadList[dlpkg] = dlver;
						// Saving after every package keeps finished ones out of the next catalog
						// comparison, even if a later package fails.
						SaveService.Utility.Save(param, m_DownloadList);

						m_DownloadNum++;
						m_DownloadRetry = 0;
					}
					else
					{
						m_DownloadRetry++;
						if(m_DownloadRetry > 3)
						{
							m_State.step = -1;
							NetworkService.OpenFileFull(() => { m_Download.Hide(); });
						}
					}
				}
			}, 
			() => 
			{
				m_State.step = -1;
				NetworkService.OpenFailed(() => { m_Download.Hide(); }); 
			});
		}
		if(m_State.step == 4) { }
		if(m_State.step == 5)
		{
			// Step 6 waits for the coroutine, which moves to 7 on success or parks at -1 with an
			// error popup.
			m_State.step = 6;
			m_Download.amount = 1;
			StartCoroutine(OnUpdateVerifyAssetReload(
			() => { m_State.step = 7; },
			() => { m_State.step = -1; NetworkService.OpenFileCollapse(() => { m_Download.Hide(); }); }));
		}
		if(m_State.step == 6) { }
		if(m_State.step == 7)
		{
			// The stored version is updated only when a catalog supplied one, so a status 0 run
			// keeps the version it sent.
			if(m_DownloadContents != null && string.IsNullOrEmpty(m_DownloadContents.version) == false)
			{
				GlobalInstance.download.version = m_DownloadContents.version;
				if(ProfilingService.testdownload) GlobalInstance.download.sandbox = true;
				SaveService.Save(SaveType.Download);
			}

			m_Download.Hide();

			// Step 10000 runs in this same call and hands off to Login.
			m_State.step = 10000;
		}

		if(m_State.step == 10000)
		{
			NetworkService.Hint("DOWNLOADED", GlobalInstance.download.version);
			m_State.Start(TitleState.Login);
			if(TapLogin) m_State.step = -1;
		}
	}

	private System.Collections.IEnumerator OnUpdateVerifyAssetReload(UnityEngine.Events.UnityAction finish, UnityEngine.Events.UnityAction error)
	{
		// Waits one frame, then loads maids, stages and texts in order; a null result after any
		// load reports the error and stops.
		yield return 0;

		yield return AssetBundleService.LoadMaids(this);
		if(AssetBundleService.maids == null) { error.SafeInvoke(); yield break; }

		yield return AssetBundleService.LoadStages(this);
		if(AssetBundleService.stages == null) { error.SafeInvoke(); yield break; }

		yield return AssetBundleService.LoadTexts(this);
		if(AssetBundleService.texts == null) { error.SafeInvoke(); yield break; }

		finish.SafeInvoke();
	}

	private void OnUpdateLogin()
	{
		if(m_State.step == 0)
		{
		    // A missing id or password opens user entry at step 10; otherwise the refresh check
		    // runs directly at step 20.
		    if(string.IsNullOrEmpty(GlobalInstance.user.id) || string.IsNullOrEmpty(GlobalInstance.user.pass)) m_State.step = 10;
			else m_State.step = 20;
		}
		if(m_State.step == 10)
		{
			m_State.step = 11;
		    PopupController.ShowUserEntry(() => { m_State.step = 20; }, () => { m_State.step = -1; });
		}
		if(m_State.step == 20)
		{
			m_State.step = 21;
			NetworkService.APIRefresh(() =>
			{
				NetworkService.ParamRefresh param = NetworkService.GetParameter<NetworkService.ParamRefresh>();
				// An app update leaves step at 21 behind the version popup, an asset update
				// restarts Verify after its popup, and otherwise login runs.
				if(param.updateappli)
				{
					PopupController.ShowVersion(() => { MarketStore.Open(); });
				}
				else if(param.updateasset)
				{
					PopupController.ShowDownload(() => { m_State.Start(TitleState.Verify); });
				}
				else
				{
					m_State.step = 30;
				}
			},
			() => { NetworkService.OpenFailed(() => { m_State.step = -1; }); });
		}
		if(m_State.step == 30)
		{
			m_State.step = 31;
			NetworkService.APILogin(GlobalInstance.user.id, GlobalInstance.user.pass,
			() =>
			{
				NetworkService.ParamLogin param = NetworkService.GetParameter<NetworkService.ParamLogin>();

				SaveService.Utility.Save(param);
				m_State.step = 40;
			},
			() =>
			{
				// On login failure the state parks at -1, and an invalid response is still saved
				// before its own popup.
				m_State.step = -1;

				NetworkService.ParamLogin param = NetworkService.GetParameter<NetworkService.ParamLogin>();
				if(param != null && param.invalid)
				{
					SaveService.Utility.Save(param);
					NetworkService.OpenAlreadyConvert(null);
				}
				else
				{
					NetworkService.OpenFailed(null);
				}
			});
		}
		if(m_State.step == 40)
		{
			m_State.step = 41;
			// The information popup appears only while m_FirstLogin, set in OnStart, is true;
			// otherwise the flow goes straight to 50.
			if(m_FirstLogin) PopupController.ShowInfomation(() => { m_State.step = 50; }, () => { m_State.step = -1; });
			else m_State.step = 50;
		}
		if(m_State.step == 50)
		{
			m_State.step = 51;
			MyroomScene.ChangeAsync(this,
			() =>
			{
				// After the Myroom load, players who have seen the opening go to Myroom if
				// tutorial is at least 1 and to the tutorial otherwise; everyone else goes to the
				// opening.
				if(GlobalInstance.user.opening)
				{
					if(GlobalInstance.user.tutorial >= 1) MyroomScene.Change();
					else GameScene.ChangeTutorial();
				}
				else
				{
					OpeningScene.Change();
				}
			},
			() => { m_State.step = -1; });
		}
	}

	private void OnClickCacheClear(GameObject arg)
	{
		// Acts only while the state is parked at -1, so it does not start during a running step.
		if(m_State.step != -1) return;

	    PopupController.ShowCacheClear(() =>
		{
			GlobalInstance.Utility.DownloadClear();
			SaveService.Save(SaveType.Download);
			// Restarting at Start with TapVerify set runs Terms unattended, then waits for a tap
			// before Verify.
			m_State.Start(TitleState.Start);
			TapTerms = false;
			TapVerify = true;
			TapLogin = true;
		},
	    () =>
		{
		    PopupController.ShowOK(ContentService.Utility.Text("POP_CAPTION4"), ContentService.Utility.Text("POP_OK_CLEARCACHE"));
		});
	}

	private void OnClickDataMigrate(GameObject arg)
	{
		if(m_State.step != -1) return;

		PopupController.ShowBackupRestore(
		() =>
		{
			PopupController.ShowOK(ContentService.Utility.Text("POP_CAPTION5"), ContentService.Utility.Text("POP_OK_DATACONVERT"),
			() =>
			{
				// All flags are cleared, so the restarted flow runs through Terms, Verify and
				// Login without waiting for taps unless terms are unaccepted.
				m_State.Start(TitleState.Start);
				TapTerms = false;
				TapVerify = false;
				TapLogin = false;
			});
		});
	}

	private void OnClickTapStart(GameObject arg)
	{
		// A tap restarts whichever state is parked at -1 from its beginning.
		if(m_State.state == TitleState.Terms && m_State.step == -1)
		{
			AudioService.Play(AudioLabel.SeAgree);
			m_State.Start(TitleState.Terms);
		}
		else if(m_State.state == TitleState.Verify && m_State.step == -1)
		{
			AudioService.Play(AudioLabel.SeAgree);
			m_State.Start(TitleState.Verify);
		}
		else if(m_State.state == TitleState.Login && m_State.step == -1)
		{
			AudioService.Play(AudioLabel.SeAgree);
			m_State.Start(TitleState.Login);
		}
	}

	public static bool IsActive()
	{
		return SceneService.activate == SceneID;
	}

	/// <summary>
	/// Change runs Terms and Verify unattended and waits for a tap at Login, while Change(true)
	/// waits at Terms instead.
	/// </summary>
	public static void Change()
	{
		TapTerms = false;
		TapVerify = false;
		TapLogin = true;
		SceneService.Reset(SceneID);
	}

	public static void Change(bool backtotitle)
	{
		if(backtotitle)
		{
			TapTerms = true;
			TapVerify = false;
			TapLogin = false;
			SceneService.Reset(SceneID);
		}
		else
		{
			Change();
		}
	}

	public static void ChangeAsync(bool backtotitle)
	{
		// If a transition cover is already shown, the scene resets at once; otherwise it resets in
		// the callback passed to Show.
		if (TransisionController.shown)
		{
			Change(backtotitle);
			PopupController.Hide();
			TransisionController.Hide();
		}
		else
		{
		    TransisionController.Show(() =>
			{
				Change(backtotitle);
				PopupController.Hide();
				TransisionController.Hide();
			});
		}
	}
}
