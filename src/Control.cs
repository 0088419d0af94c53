/*
 * Startup hooks for the game: OnGameHint registers each service type with ApplicationService under
 * phase names such as Ready, Update and Destroy, and on Android turns off ClippingMask smoothing
 * for weaker CPUs. OnGameStart then disables hover on clickables, invokes the Ready phase, and
 * switches on the transition, UI and popup controllers unless the first scene on the stack is
 * their own. The input and update hooks do nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[AddComponentMenu("Scripts/Game Main/Control")]
public class Control : ApplicationBehaviour<Control>
{
	override protected void OnGameHint(Dictionary<string, object> hint)
	{
		do
		{
			ProfilingService.Start();

			//! 固定データ
			ApplicationService.Regist(typeof(Environment), "Ready", "Update");
			ApplicationService.Regist(typeof(GlobalInstance), "Ready");
			ApplicationService.Regist(typeof(ContentService), "Ready");

			//! リソース
			ApplicationService.Regist(typeof(AssetBundleService), "Ready");
			ApplicationService.Regist(typeof(AudioService), "Ready");

			//! 通信系
			ApplicationService.Regist(typeof(NetworkService), "Ready");

			//! 保存系
			ApplicationService.Regist(typeof(SaveService), "Ready");

			//! 購入系
			ApplicationService.Regist(typeof(PurchaseService), "Ready", "Destroy");
			ApplicationService.Regist(typeof(PushService), "Ready", "Destroy");

			//! 広告系
			ApplicationService.Regist(typeof(AdsService), "Ready");


			//! ハード情報
			if(Application.platform == RuntimePlatform.Android)
			{
				int core, clock;
				HardwareService.CpuInfo(out core, out clock);

				// Either test alone is enough: eight cores at a clock of 1400 still disables
				// smoothing.
				if(core < 4 || clock < 1500)
				{
					ClippingMask.Utility.disableSmooth = true;	// クリッピングスムーズ禁止
				}
			}

		} while(false);
	}

	override protected void OnGameStart()
	{
		Clickable.Utility.hoverdisable = true;

		ApplicationService.Invoke("Ready");

		if(SceneService.Utility.stack[0] != "Transition")
		{
			TransisionController.activate = true;
		}

		if(SceneService.Utility.stack[0] != "UI")
		{
			UIController.activate = true;
		}

		if(SceneService.Utility.stack[0] != "Popup")
		{
			PopupController.activate = true;
		}
	}

	override protected bool OnGameInput()
	{
		return false;
	}

	override protected void OnGameUpdate()
	{
	}
}
