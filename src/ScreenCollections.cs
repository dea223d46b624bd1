/*
 * Runs a collections screen with two views. Main shows one collection item per page above a grid
 * of sticker buttons. ViewTrophy shows a full-screen, rotatable copy of the selected model.
 * LateUpdate drives a small state machine, and EnterCollectionsState always runs
 * LeaveCollectionsState for the old state before setting up the new one. The 1-based selection
 * m_selTrohpy is shared by the arrow buttons, flicks, page-dot callbacks and sticker clicks;
 * AnimTrophyPage then slides the shown page over to it. While a sticker count is running (m_capSel
 * set), page changes, centering and closing are blocked until the counters finish or the server
 * reports an error.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Firebase.Analytics;

public class ScreenCollections : ScreenBase {

	/// <summary>
	/// Null until SetupCollections enters Main, and again after OnDisable, since Null is the enum's
	/// default value.
	/// </summary>
	private CollectionsState 		m_state;

	[Header("ScreenCollections - Models area:")]
	[SerializeField]
	private UILabel						m_title;
	/// <summary>
	/// 1-based index into GetAvailItems(), so list and dot indices subtract 1. The arrow buttons
	/// keep it within 1..m_trophyCount.
	/// </summary>
	private int 						m_selTrohpy = 1;
	[SerializeField]
	private UIButton					m_buttonLeft;
	[SerializeField]
	private UIButton					m_buttonRight;
	[SerializeField]
	private Transform					m_containerModels;
	[SerializeField]
	private UIScrollView				m_scrollviewModels;
	[SerializeField]
	private UIGrid						m_gridModels;
	[SerializeField]
	private UICapPortrait				m_meterSet;
	[SerializeField]
	private UIButton					m_buttonCloseCollections;

	[Header("ScreenCollections - Caps Area:")]
	[SerializeField]
	private UIPageDotsScrollView		m_dots;
	[SerializeField]
	private UIPositionWidgets			m_widgetAnimator;
	[SerializeField]
	private UIScrollView				m_scrollviewCaps;
	[SerializeField]
	private UIGrid						m_gridCaps;
	[SerializeField]
	private UICapItem					m_prefabCap;
	[SerializeField]
	private Transform					m_prefabCapFX;
	[SerializeField]
	private UICapFirstButton			m_prefabFirstButton;
	[SerializeField]
	private Transform					m_spawnCaps;

	[Header("ScreenCollections - ObserverMode:")]
	[SerializeField]
	private UIPanel						m_panelObserver;
	/// <summary>
	/// Fade value for the observer panel, kept apart from the panel's alpha because it may
	/// overshoot 0 or 1 while the applied alpha is clamped.
	/// </summary>
	private float						m_panelObserverAlpha;
	[SerializeField]
	private UILabel						m_titleObserver;
	[SerializeField]
	private UIButton					m_buttonCloseObserver;
	[SerializeField]
	private BoxCollider					m_colliderObserver;
	[SerializeField]
	private Transform					m_containerModelView;
	[SerializeField]
	private ArcBall						m_modelArcBall;

	/// <summary>
	/// Item index whose model is currently built in m_containerModels.
	/// </summary>
	private int							m_trophyCurAnim;
	/// <summary>
	/// Slide phase: 0 idle, -1 sliding the old page out, +1 sliding the new page in.
	/// </summary>
	private int							m_trophyStaAnim;
	/// <summary>
	/// Sign (+1 or -1) applied to the slide offset, from the direction of the page change.
	/// </summary>
	private float						m_trophyDirAnim;
	/// <summary>
	/// Progress of the current slide phase from 0 to 1, advancing 6 per second.
	/// </summary>
	private float						m_trophyEfxAnim;
	private int							m_trophyTgtAnim;
	private int							m_trophyCount;

	/// <summary>
	/// Sticker count animated down towards m_capTgtCount and written to the selected sticker each
	/// frame.
	/// </summary>
	private float 						m_capCurCount;
	/// <summary>
	/// Done counter animated up towards m_capDoneTgtCount and written to the meter.
	/// </summary>
	private float  						m_capDoneCurCount;
	private float						m_capTgtCount;
	private float						m_capDoneTgtCount;
	private UICapItem					m_capSel;
	private UIItemCollection			m_modelSel;
	private bool						m_isModelDone;
	private float 						m_spawnCapTimer = -1;
	/// <summary>
	/// Incremented once per SpawnCap call; being static, it is shared by every instance.
	/// </summary>
	public static int 					m_totalSpawnedCaps = 0;
	/// <summary>
	/// When true, the next CapCenter call is swallowed and clears it.
	/// </summary>
	private bool						m_ignoreCenter;
	/// <summary>
	/// Allows one flick per touch: cleared after a page flip and set again when a touch ends or is
	/// canceled.
	/// </summary>
	private bool 						m_detectFlick = true;
	/// <summary>
	/// Number of frames for which ControlModelRotate skips touches after ViewTrophy is entered.
	/// </summary>
	private int							m_inputIgnore;
	/// <summary>
	/// True while SetStickersDone is pending; the count animation cannot finish until it clears.
	/// </summary>
	private bool						m_callbackSticker;
	/// <summary>
	/// Seconds during which SetActiveDot snaps the dot back to the selection instead of changing
	/// it. Negative means off.
	/// </summary>
	private float						m_ignoreDotActive = -1;
	/// <summary>
	/// Countdown set by UpdateCaps; once it drops below zero the caps grid centers on its second
	/// child, the first sticker after the exchange button.
	/// </summary>
	private float						m_centerCaps = -1;
	/// <summary>
	/// Per-frame counter step: it starts at 0.3, grows 0.5 per second up to 2, and EndCapCount
	/// resets it.
	/// </summary>
	private float						m_countSpeed = 0.3f;
	/// <summary>
	/// Set when code changes the selection. SetActiveDot then ignores dot reports until the dot
	/// matching m_selTrohpy arrives, so dots passing by during centering cannot overwrite the
	/// selection.
	/// </summary>
	private bool						m_clickCaps = false;
	private UICapFirstButton			m_capFirstButton;
	/// <summary>
	/// Stays true from touch start until a horizontal move of more than 1 pixel; if still true when
	/// the touch ends, the touch counts as a tap that closes the view.
	/// </summary>
	private bool						m_touchCloseViewTrophy = true;
	private bool						m_touchBegan = false;

	void Start () {

		NGUITools.SetActive(m_scrollviewModels.gameObject, false);
			
		m_trophyCount = PlayerProfile.gameData.collection.GetAvailItems().Count;
		m_dots.m_dotsCount = m_trophyCount;

		// Hooks the dot callback only when none is set, so a handler assigned elsewhere is kept.
		if ( m_dots.onChangeDot == null ) {
			m_dots.onChangeDot = SetActiveDot;
		}
	}

	/// <summary>
	/// Leaving through Null runs LeaveCollectionsState for the current view. Multi-touch comes back
	/// on because SetupCollections turned it off.
	/// </summary>
	void OnDisable () {
		ExitViewTrophy();
		EnterCollectionsState(CollectionsState.Null);
		
		Input.multiTouchEnabled = true;
	}

	public void SetupCollections () {

		// For one second, dot callbacks raised while the screen sets up snap back to the selection
		// instead of changing it.
		m_ignoreDotActive = 1;

		EnterCollectionsState(CollectionsState.Main);
		
		Input.multiTouchEnabled = false;
	}

	void LateUpdate () {

		float dt = Time.deltaTime;

		if ( m_ignoreDotActive >= 0 ) {
			m_ignoreDotActive -= dt;
		}

		if ( m_centerCaps >= 0 ) {

			m_centerCaps -= dt;

			// Requires the exchange button plus at least one sticker.
			if ( m_centerCaps < 0 && m_gridCaps.transform.childCount > 1 ) {

				m_gridCaps.GetComponent<UICenterOnChild>().CenterOn(m_gridCaps.GetChild(1));
			}
		}

		UpdateCollectionsState();
	}
	
	void UpdateCollectionsState () {
		
		switch ( m_state ) {
		case CollectionsState.Main:
			
			// Escape works only when no modal dialog is open; the return skips the rest of this
			// frame's update.
			if(m_modalDialogActiveCounter == 0) {
				if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) {
					if (Input.GetKeyDown (KeyCode.Escape)) {
						
						ButtonCloseClick();
						return;
					}
				}
			}

			if ( m_panelObserverAlpha > 0 ) {

				m_panelObserverAlpha -= Time.deltaTime * 2;
				m_panelObserver.alpha = Mathf.Max(0, m_panelObserverAlpha);
			}

			// A sticker count is running: both counters step by m_countSpeed each frame and are
			// clamped at their targets.
			if ( m_capSel != null ) {

				m_countSpeed = Mathf.Min(m_countSpeed + Time.deltaTime * 0.5f, 2);
				m_capCurCount = Mathf.Max(m_capCurCount - m_countSpeed, m_capTgtCount);

				m_capDoneCurCount = Mathf.Min(m_capDoneCurCount + m_countSpeed, m_capDoneTgtCount);

				m_capSel.m_count = (int)m_capCurCount;
				m_meterSet.m_current = (int)m_capDoneCurCount;

				// Finishes only when both counters reach their targets and the server reply has
				// cleared m_callbackSticker.
				if ( Mathf.Abs(m_capCurCount - m_capTgtCount) < 0.01f && Mathf.Abs(m_capDoneCurCount - m_capDoneTgtCount) < 0.01f ) {

					if ( m_callbackSticker == false ) {

						// The sticker button is removed when it has no stickers left or when its
						// item was just completed.
						if ( (int)m_capTgtCount == 0 || m_isModelDone ) {

							Destroy(m_capSel.gameObject);
							m_gridCaps.repositionNow = true;
						}

						// A completed item has its page rebuilt as finished, is celebrated, and
						// opens straight into the full view.
						if ( m_isModelDone ) {

							m_isModelDone = false;

							UpdateTrophy(m_selTrohpy);

							ManagerSounds.Play("Item new");
							ManagerUIMain.instance.ToggleConfetiParticle(true);

							EnterCollectionsState(CollectionsState.ViewTrophy);
						}

						EndCapCount();
					}

				}

			} else {

				// With no count running, horizontal touch movement flips pages. A touch over a
				// collider named "CapsSet" is ignored, so dragging the sticker grid does not also
				// turn the page.
				foreach(var touch in Input.touches) {

					if ( m_detectFlick ) {

						bool canSelect = true; 
						Vector3 pos = touch.position;
						Ray ray = UICamera.currentCamera.ScreenPointToRay(pos);

						RaycastHit[] hitTest = Physics.RaycastAll(ray);
						foreach(RaycastHit hit in hitTest) {

							if (hit.collider.name == "CapsSet") {
								canSelect = false;
							}
						}

						if ( canSelect && touch.phase == TouchPhase.Moved) {
								
							Vector3 distance = UICamera.currentCamera.ScreenToWorldPoint(touch.position);

							// More than 10 pixels in one frame counts as a flick: moving right
							// goes to the previous item, moving left to the next.
							if ( touch.deltaPosition.x > 10 ) {

								ButtonPressedLeft();
								m_detectFlick = false;

							} else if ( touch.deltaPosition.x < -10 ) {

								ButtonPressedRight();
								m_detectFlick = false;
							}
						}

					} else {

						if ( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled ) {
						
							m_detectFlick = true;
						}
					}

				} // foreach(var touch in Input.touches) {

			} // m_capSel == null

			// Runs in both branches, so a page slide also animates while stickers are counting.
			AnimTrophyPage(Time.deltaTime);

			break;

		case CollectionsState.ViewTrophy:
			
			if(m_modalDialogActiveCounter == 0) {
				if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) {
					if (Input.GetKeyDown (KeyCode.Escape)) {
						
						ButtonCloseClick();
						return;
					}
				}
			}
			
			if ( m_panelObserverAlpha < 1 ) {
				
				m_panelObserverAlpha += Time.deltaTime * 2;
				m_panelObserver.alpha = Mathf.Min(m_panelObserverAlpha, 1);
			}

			// Besides rotation, this call turns a tap into closing the view.
			ControlModelRotate();
			m_modelArcBall.UpdateRotation();
			break;
		}
	}
	
	/// <summary>
	/// Ends a sticker count, done or failed: the next count starts slow again, and scrolling and
	/// centering come back.
	/// </summary>
	void EndCapCount () {
		m_countSpeed = 0.3f;
		m_capSel = null;
		m_scrollviewCaps.enabled = true;
		m_gridCaps.GetComponent<UICenterOnChild>().enabled = true;
		m_dots.m_scrollView.enabled = true;
		m_dots.m_dotsGrid.GetComponent<UICenterOnChild>().enabled = true;
	}

	void EnterCollectionsState ( CollectionsState newState ) {
		
		// Leave is called while m_state still holds the old view.
		LeaveCollectionsState(newState);
		
		CollectionsState prevState = m_state;
		m_state = newState;
		
		switch ( newState ) {
		case CollectionsState.Main:

			m_ignoreCenter = false;
			g_Misc.SetLayer(m_scrollviewCaps.transform, g_Globals.m_layerUIFront);

			// Coming back from ViewTrophy keeps the page and sticker grid as they are; any other
			// entry rebuilds both and resets the slide to idle on the current selection.
			if ( prevState != CollectionsState.ViewTrophy ) {

				NGUITools.SetActive(m_containerModels.gameObject, true);

				UpdateTrophy(m_selTrohpy);
				UpdateCaps();

				m_trophyCurAnim = m_selTrohpy;
				m_trophyStaAnim = 0;
				m_trophyDirAnim = 0;
				m_trophyEfxAnim = 0;
				m_trophyTgtAnim = m_trophyCurAnim;
			}

			break;

		case CollectionsState.ViewTrophy:
			
			g_Misc.SetLayer(m_scrollviewCaps.transform, g_Globals.m_layerUI);

			// Skips 10 frames, so the touch that opened the view is not read at once as a tap that
			// closes it.
			m_inputIgnore = 10;

			// Any earlier copy is removed before the selected model is cloned in and scaled up
			// through ScaleModel(true, null).
			foreach (Transform child in m_containerModelView) {
				GameObject.Destroy(child.gameObject);
			}

			if (m_modelSel != null) {


				Transform model = NGUITools.AddChild(m_containerModelView.gameObject, m_modelSel.gameObject).transform;
				model.localPosition = m_modelSel.transform.localPosition;
				model.localScale = m_modelSel.transform.localScale;
				model.GetComponent<UIItemCollection>().ScaleModel(true, null);
			}

			NGUITools.SetActive(m_buttonCloseCollections.gameObject, false);
			NGUITools.SetActive(m_buttonCloseObserver.gameObject, true);

			ManagerSounds.Play("Item view in");

			m_titleObserver.text = Localization.Get("Collection_Item_"+PlayerProfile.gameData.collection.GetAvailItems()[m_selTrohpy - 1].collectionId);

			break;
		}
	}
	
	void LeaveCollectionsState ( CollectionsState newState ) {
		
		// Switches on the old view; leaving Main only swaps the containers when the new view is
		// ViewTrophy.
		switch ( m_state ) {
		case CollectionsState.Main:

			if ( newState == CollectionsState.ViewTrophy ) {

				NGUITools.SetActive(m_containerModels.gameObject, false);
				NGUITools.SetActive(m_containerModelView.gameObject, true);
			}
			break;

		case CollectionsState.ViewTrophy:
			
			m_modelArcBall.ResetRotation();

			g_Misc.SetLayer(m_scrollviewCaps.transform, g_Globals.m_layerUIFront);

			ManagerSounds.Play("Item view out");

			NGUITools.SetActive(m_buttonCloseObserver.gameObject, false);
			NGUITools.SetActive(m_buttonCloseCollections.gameObject, true);
			
			break;
		}
	}

	/// <summary>
	/// Rebuilds the page for 1-based item num. Every child of m_containerModels except one named
	/// with "ScrollView" is destroyed, the item's prefab is loaded from Resources
	/// "ItemsCollection/" by collectionId, and m_modelSel is pointed at the new instance.
	/// </summary>
	void UpdateTrophy ( int num ) {

		foreach (Transform child in m_containerModels) {
			if ( child.name.Contains("ScrollView") == false ) {
				Destroy(child.gameObject);
			}
		}

		var cc = PlayerProfile.gameData.collection.GetAvailItems()[num - 1];

		// The meter is shown only while the item still lacks stickers.
		NGUITools.SetActive(m_meterSet.gameObject, (cc.totalStickers > cc.doneStickers));

		m_meterSet.m_total = cc.totalStickers;
		m_meterSet.m_current = cc.doneStickers;
		m_meterSet.m_capNum = cc.itemIndex;

		GameObject go = Resources.Load("ItemsCollection/" + PlayerProfile.gameData.collection.GetAvailItems()[num - 1].collectionId, typeof(GameObject)) as GameObject;
		
		Transform model = NGUITools.AddChild(m_containerModels.gameObject, go).transform;
		model.localPosition = go.transform.localPosition;
		model.localScale = go.transform.localScale;

		m_title.text = Localization.Get("Collection_Item_"+PlayerProfile.gameData.collection.GetAvailItems()[num - 1].collectionId);

		// Passes whether the item is complete (done reaches total).
		model.GetComponent<UIItemCollection>().SetupItemCollection((cc.totalStickers <= cc.doneStickers));

		m_dots.m_dotActive = Mathf.Max(0, num - 1);

		m_modelSel = model.GetComponent<UIItemCollection>();


	}

	void UpdateCaps () {

		// Rebuilds the grid: first the exchange button for repeated stickers, then one sticker
		// button for each item that is unfinished and has stickers.
		foreach (Transform child in m_gridCaps.transform) {
			
			Destroy(child.gameObject);
		}

		Transform firstButton = NGUITools.AddChild(m_gridCaps.gameObject, m_prefabFirstButton.gameObject).transform;
		// The "000" prefix and the two-digit numbers below (item 0 becomes "01_item") make the
		// names sort with the exchange button first.
		firstButton.name = "000_firstItem";
		firstButton.localPosition = m_prefabFirstButton.transform.localPosition;

		m_capFirstButton = firstButton.GetComponent<UICapFirstButton>();

		m_capFirstButton.m_price = PlayerProfile.gameData.collection.repeatedStickers;
		m_capFirstButton.m_count = PlayerProfile.gameData.collection.repeatedStickers;
		m_capFirstButton.onClick = CapClick;

		List<CollectionAvailItem> listCap = PlayerProfile.gameData.collection.GetAvailItems();

		// These totals include items skipped below; the tutorial arrow is shown when the player
		// owns stickers but has placed none.
		int curStickers = 0;
		int doneStickers = 0;

		for ( int i = 0 ; i < listCap.Count ; i++ ) {

			CollectionAvailItem cc = listCap[i];

			curStickers += cc.currentStickers;
			doneStickers += cc.doneStickers;

			if (cc.doneStickers >= cc.totalStickers || cc.currentStickers <= 0 ) {
				continue;
			}

			Transform item = NGUITools.AddChild(m_gridCaps.gameObject, m_prefabCap.gameObject).transform;
			item.name = (i + 1).ToString("D2")+"_item";
			item.localPosition = m_prefabCap.transform.localPosition;
			UICapItem src = item.GetComponent<UICapItem>();
			
			NGUITools.SetActive(src.m_paperSide.gameObject, false);
			
			// Keeps the 0-based list position, so skipped items do not shift the mapping to
			// m_selTrohpy.
			src.m_listIndex = i;
			src.m_capNum = cc.itemIndex;
			src.m_count = cc.currentStickers;
			src.onClick = CapClick;
		}

		if ( curStickers > 0 && doneStickers <= 0 ) {

			ManagerUIMain.instance.m_screenTutorialHighlight.m_arrow.follow = m_gridCaps.transform;
			ManagerUIMain.instance.m_screenTutorialHighlight.m_arrow.m_radius = new Vector3(0.265f,0.22f*0.5f,0f);
			ManagerUIMain.instance.m_screenTutorialHighlight.m_arrow.scale = new Vector3(1.5f,1.5f,0f);
			ManagerUIMain.instance.m_screenTutorialHighlight.m_showArrow = true;

			if ( !ManagerUIMain.instance.m_screenTutorialHighlight.IsVisible() ) {
				ManagerUIMain.instance.m_screenTutorialHighlight.SetVisible(true, false, false);
			}
		}

		m_gridCaps.repositionNow = true;
		m_centerCaps = 0.5f;
	}

	/// <summary>
	/// Reads touches in the full view. A touch that begins and ends without a horizontal move above
	/// 1 pixel acts as a tap and calls ButtonCloseClick.
	/// </summary>
	void ControlModelRotate() {

		// Scales with screen height: 256 at 768 pixels, 128 at 1536.
		float mult = 256f * (768f / Screen.height);
		float deltaRotationY = 0;
		float deltaRotationX = 0;

		// Each call while m_inputIgnore is positive uses up one frame and reads no touches.
		if (m_inputIgnore > 0) {
			
			m_inputIgnore--;

		} else {
			
			foreach (Touch touch in Input.touches) {

				if ( touch.phase == TouchPhase.Began ) {
					m_touchCloseViewTrophy = true;
					
				} else if ( touch.phase == TouchPhase.Moved ) {
					
					if ( touch.deltaPosition.x > 1 || touch.deltaPosition.x < -1 ) {
						m_touchCloseViewTrophy = false;

						deltaRotationY = touch.deltaPosition.x*mult*Mathf.Deg2Rad;
						deltaRotationX = touch.deltaPosition.y*mult*Mathf.Deg2Rad;
					}
				} else if ( touch.phase == TouchPhase.Ended ) {
					
					if ( m_touchCloseViewTrophy ) {
						ButtonCloseClick();
					}
				}
			}
		}
	}

	/// <summary>
	/// Slides the page out, swaps the model, then slides it back in; each phase lasts about 1/6
	/// second at 6 per second.
	/// </summary>
	void AnimTrophyPage ( float dt ) {
		
		m_trophyTgtAnim = m_selTrohpy;
		
		if ( m_trophyStaAnim != 0 ) {
			
			m_trophyEfxAnim += dt * 6;
			
			// When the out phase ends, the page is rebuilt for whatever m_selTrohpy is at that
			// moment, so several quick presses cause only one swap.
			if ( m_trophyEfxAnim >= 1 ) {

				m_trophyEfxAnim = 0;

				if ( m_trophyStaAnim < 0 ) {
					
					m_trophyStaAnim = +1;

					m_trophyCurAnim = m_trophyTgtAnim;
					UpdateTrophy(m_trophyCurAnim);
					ManagerSounds.Play("Item change");
					
				} else {
					
					m_trophyStaAnim = 0;
				}
			}
		} else if ( m_trophyCurAnim != m_trophyTgtAnim ) {
		
			m_trophyStaAnim = -1;
			m_trophyDirAnim = m_trophyCurAnim < m_trophyTgtAnim ? +1 : -1;
		}

		// The x offset is dir*(-e²*1.5) while sliding out and dir*(1-e²)*1.5 while sliding in.
		// Moving to a higher index (dir +1), the page goes from 0 to -1.5, then comes back from
		// +1.5 to 0.
		m_containerModels.transform.position = new Vector3( m_trophyDirAnim * (
		                                                                       m_trophyStaAnim > 0 ? (1 - m_trophyEfxAnim*m_trophyEfxAnim)*1.5f : 
		                                                                       m_trophyStaAnim < 0 ? (-m_trophyEfxAnim*m_trophyEfxAnim)*1.5f : 0), m_containerModels.transform.position.y, m_containerModels.transform.position.z );

		m_meterSet.transform.position = new Vector3( m_trophyDirAnim * (
			m_trophyStaAnim > 0 ? (1 - m_trophyEfxAnim*m_trophyEfxAnim)*1.5f : 
			m_trophyStaAnim < 0 ? (-m_trophyEfxAnim*m_trophyEfxAnim)*1.5f : 0), m_meterSet.transform.position.y, m_meterSet.transform.position.z );

		// Arrow buttons are shown only when a neighbouring item exists.
		NGUITools.SetActive(m_buttonRight.gameObject, (m_selTrohpy < m_trophyCount));
		NGUITools.SetActive(m_buttonLeft.gameObject, (m_selTrohpy > 1));
	}

	/// <summary>
	/// Used as the ScaleModel callback in CloseScreen and called directly from OnDisable; it
	/// restores the page container and clears the model copy.
	/// </summary>
	void ExitViewTrophy() {
		
		NGUITools.SetActive(m_containerModels.gameObject, true);
		NGUITools.SetActive(m_containerModelView.gameObject, false);
		
		m_containerModelView.localRotation = Quaternion.identity;
		
		foreach (Transform child in m_containerModelView) {
			Destroy(child.gameObject);
		}
	}
	
	/// <summary>
	/// Updates the selection when a sticker is centered. It is ignored while a count runs and once
	/// after a click, and the exchange button never changes the selection.
	/// </summary>
	public void CapCenter ( UICapItemBase cap ) {

		if ( m_capSel != null ) {
			return;
		}

		if ( m_ignoreCenter ) {
			m_ignoreCenter = false;
			return;
		}

		if ( cap is UICapItem ) {

			var capItem = cap as UICapItem;

			// m_listIndex is compared with the 1-based m_selTrohpy, as CapClick does for the
			// same purpose.
			if ( m_selTrohpy - 1 != capItem.m_listIndex ) {

				m_selTrohpy = capItem.m_listIndex + 1;
			}
		}
	}

	public void CapClick ( UICapItemBase cap ) {

		if ( m_capSel != null ) {
			return;
		}

		if ( cap is UICapItem ) {

			var capItem = cap as UICapItem;

			// A click on another sticker, or on the selected one while it is not centered, only
			// selects and centers it; only a click on the centered, selected sticker places
			// stickers.
			if ( m_selTrohpy - 1 != capItem.m_listIndex || (m_selTrohpy - 1 == capItem.m_listIndex && capItem.m_onCenter == false ) ) {

				m_selTrohpy = capItem.m_listIndex + 1;
				m_ignoreCenter = true;
				m_dots.CenterDot(capItem.m_listIndex);

				m_clickCaps = true;

			} else {
				
				if( ManagerUIMain.instance.m_screenTutorialHighlight.IsVisible() ) {

					ManagerUIMain.instance.m_screenTutorialHighlight.m_arrow.follow = null;
					ManagerUIMain.instance.m_screenTutorialHighlight.m_showArrow = false;
					ManagerUIMain.instance.m_screenTutorialHighlight.SetVisible(false, false, false);
				}
				
				CollectionAvailItem ai =  PlayerProfile.gameData.collection.GetAvailItems()[m_selTrohpy - 1];

				// A completed item takes no more stickers.
				if ( ai.totalStickers <= ai.doneStickers ) {
					return;
				}

				m_callbackSticker = true;
				m_capCurCount = capItem.m_count;
				// Example: 5 stickers on the button, item at 7 of 10 done. The target becomes
				// max(0, 5-3) = 2 and the done target 7+3 = 10.
				m_capTgtCount = Mathf.Max(0, m_capCurCount - (ai.totalStickers - ai.doneStickers));

				m_capDoneCurCount = ai.doneStickers;
				m_capDoneTgtCount = m_capDoneCurCount + (m_capCurCount - m_capTgtCount);

				// Scrolling, centering and this button stay disabled until EndCapCount.
				capItem.m_button.isEnabled = false;

				m_scrollviewCaps.enabled = false;
				m_gridCaps.GetComponent<UICenterOnChild>().enabled = false;
				m_dots.m_scrollView.enabled = false;
				m_dots.m_dotsGrid.GetComponent<UICenterOnChild>().enabled = false;

				m_capSel = capItem;
				SpawnCap(m_capSel, 0);

				// Sends min(current, remaining) stickers (3 in the example above). On success it
				// stores the server's values and sets m_isModelDone from the returned done count.
				// Clearing m_callbackSticker lets the count finish, and m_ignoreCenter swallows
				// the next centering after the grid repositions.
				ManagerNetwork.instance.m_clientPlayerProfile.SetStickersDone( PlayerProfile.gameData.login.id, PlayerProfile.gameData.login.passcode, ai.itemIndex, Mathf.Min(ai.currentStickers, ai.totalStickers - ai.doneStickers), (earnedXP, repeatedStickers, collectionItemId, cs, ds) => {
					PlayerProfile.gameData.info.xp += earnedXP;
					for (int i = 0; i < PlayerProfile.gameData.collection.stickers.Length; ++i) {
						if (PlayerProfile.gameData.collection.stickers[i].id == collectionItemId) {
							PlayerProfile.gameData.collection.stickers[i].cs = cs;
							PlayerProfile.gameData.collection.stickers[i].ds = ds;
						}
					}
					PlayerProfile.gameData.collection.repeatedStickers = repeatedStickers;
					if (m_capFirstButton != null) {
						m_capFirstButton.m_count = PlayerProfile.gameData.collection.repeatedStickers;
						m_capFirstButton.m_price = PlayerProfile.gameData.collection.repeatedStickers;
					}
					m_isModelDone = (ai.totalStickers <= ds);

					FirebaseAnalytics.LogEvent ("figurine_unlocked", GameData.GetFirebaseParams (
						new Parameter(FirebaseAnalytics.ParameterItemId, collectionItemId)
					));

					m_callbackSticker = false;
					m_ignoreCenter = true;

				}, (error) => {

					// On failure m_capSel is cleared, the counts return to their previous values and
					// the scroll views and centering are enabled again.
					EndCapCount();
					capItem.m_count = ai.currentStickers;
					m_meterSet.m_current = ai.doneStickers;
					capItem.m_button.isEnabled = true;
					Console.LogError("ERROR DONE STICKERS! " + error);
					ManagerUIMain.instance.HideLoadingOverlay();
					ManagerUIMain.instance.SetupTryConnection( true );
					m_callbackSticker = false;
				});
			}

		} else {

			// Any non-UICapItem cap is the exchange button, which trades all repeated stickers for
			// keys.
			ManagerUIMain.instance.SetupLoadingOverlay(LoadingMessageType.PleaseWait);

			ManagerNetwork.instance.m_clientPlayerProfile.ExchangeRepeatedStickers(PlayerProfile.gameData.login.id, PlayerProfile.gameData.login.passcode, (keys) => {

				PlayerProfile.gameData.pocket.keys += keys;
				PlayerProfile.gameData.collection.repeatedStickers = 0;

				if (m_capFirstButton != null) {
					var particlemain = m_capFirstButton.m_keysParticles.main;
					// Particle count follows the keys received, capped at 20.
					particlemain.maxParticles = Mathf.Min(keys, 20);

					m_capFirstButton.m_keysParticles.Play();
					ManagerSounds.Play("Sticker exchange");

					m_capFirstButton.m_count = PlayerProfile.gameData.collection.repeatedStickers;
					m_capFirstButton.m_price = PlayerProfile.gameData.collection.repeatedStickers;
				}

				ManagerUIMain.instance.HideLoadingOverlay();

			}, (error) => {

				ManagerUIMain.instance.HideLoadingOverlay();

				// Errors containing "E00" get a titled connection dialog, others an untitled one;
				// either offers a retry on close.
				if (error.Contains("E00")) {
					ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information,
						Localization.Get("ErrorDialog_Connection_Title"),
						Localization.Get("ErrorDialog_Connection_Msg") + g_Misc.GetLastErrorMsg(),
						(option) => {
							ManagerUIMain.instance.SetupTryConnection(true);
						});
				} else {
					ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, "",
						Localization.Get("ErrorDialog_Connection_Title") + g_Misc.GetLastErrorMsg(),
						(op) => {
							ManagerUIMain.instance.SetupTryConnection(true);
						});
				}

				Console.LogError("ERROR EXCHANGE STICKERS! " + error);
			});
		}
	}

	/// <summary>
	/// Receives the 0-based dot index. The selection follows it only when no code-driven change is
	/// pending, and a pending change ends once its own dot is reported.
	/// </summary>
	public void SetActiveDot ( int index ) {

		if ( m_ignoreDotActive >= 0 ) {

			m_dots.m_dotActive = Mathf.Max(0, m_selTrohpy - 1);
			return;
		}

		if ( !m_clickCaps ) {
		
			m_selTrohpy = index + 1;

		} else if ( m_selTrohpy == (index + 1) ) {

			m_clickCaps = false;
		}
	}

	/// <summary>
	/// Spawns the opening effect under m_spawnCaps at the origin and doubled in size, named after
	/// the sticker, and passes it the sticker's number and count with a random value.
	/// </summary>
	void SpawnCap ( UICapItem cap, int index ) {

		m_totalSpawnedCaps++;

		Transform spawnable = NGUITools.AddChild(m_spawnCaps.gameObject, m_prefabCapFX.gameObject).transform;
		spawnable.name = cap.transform.name;
		spawnable.localPosition = Vector3.zero;
		spawnable.localScale = new Vector3(2,2,1);

		CapOpenPackFX fx = spawnable.GetComponent<CapOpenPackFX>();

		fx.Init (UnityEngine.Random.Range(0.0f, 1.0f),
				 index,
			     cap.m_capNum,
			     cap.m_count,
			     0,new Vector3(-140, 312, cap.transform.localPosition.z));
	}

	public void ButtonModelPressed () {

		// Opens the full view only from Main and only for a model whose m_isEnable is set.
		if ( m_modelSel != null && m_modelSel.m_isEnable ) {

			if ( m_state == CollectionsState.Main ) {

				EnterCollectionsState(CollectionsState.ViewTrophy);
			}
		}
	}

 	public void ButtonPressedLeft () {

		// Page changes are blocked outside Main and while a count runs.
		if( m_state != CollectionsState.Main || m_capSel != null) {
			return;
		}

		if(m_selTrohpy > 1) {

			m_clickCaps = true;
			m_selTrohpy--;
			m_dots.CenterDot(m_selTrohpy - 1);
		}
	}

	public void ButtonPressedRight () {

		if( m_state != CollectionsState.Main || m_capSel != null) {
			return;
		}

		if(m_selTrohpy < m_trophyCount) {

			m_clickCaps = true;
			m_selTrohpy++;
			m_dots.CenterDot(m_selTrohpy - 1);
		}
	}

	/// <summary>
	/// Dot callbacks are frozen for 3 seconds. In Main the screen closes only when no count is
	/// running; in ViewTrophy the copy scales down, ExitViewTrophy runs as its callback, and the
	/// state returns to Main at once without rebuilding the page.
	/// </summary>
	void CloseScreen () {

		m_ignoreDotActive = 3;

		if ( m_state == CollectionsState.Main && m_capSel == null ) {

			if( ManagerUIMain.instance.m_screenTutorialHighlight.IsVisible() ) {

				ManagerUIMain.instance.m_screenTutorialHighlight.m_arrow.follow = null;
				ManagerUIMain.instance.m_screenTutorialHighlight.m_showArrow = false;
				ManagerUIMain.instance.m_screenTutorialHighlight.SetVisible(false, false, false);
			}

			base.ButtonCloseClick();

		} else if ( m_state == CollectionsState.ViewTrophy ) {

			m_containerModelView.GetChild(0).GetComponent<UIItemCollection>().ScaleModel(false, ExitViewTrophy);
			EnterCollectionsState(CollectionsState.Main);
		}
	}

	/// <summary>
	/// Shared by the close buttons, Escape and taps in the full view.
	/// </summary>
	public override void ButtonCloseClick() { 
		
		ManagerSounds.Play("Button click");

		CloseScreen();
	}
}

/// <summary>
/// View of the collections screen.
/// </summary>
public enum CollectionsState
{
    /// <summary>
    /// No view active: before SetupCollections and after OnDisable.
    /// </summary>
    Null,
    Main,
    ViewTrophy,
}
