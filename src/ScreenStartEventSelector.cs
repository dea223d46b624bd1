/*
 * Shows the event stages the player can still play as a paged, horizontally scrolling list and
 * starts the card picker for the chosen event. Each time the screen is enabled, FillEventsList
 * keeps the progress stages of type Event that are not training stages and whose id is in
 * g_Globals.m_availableChallenges. Repopulate then narrows that set to unlocked, unfinished stages
 * and builds one element per stage under the grid. Grid layout and centering wait for later frames
 * through the m_reposition and m_center countdowns read in Update. Scrollbar changes move the page
 * dots, and scroll-view events switch m_isScrolling.
 */
using UnityEngine;
using System.Collections.Generic;

// CLASS Screen Start Event Selector /////////////////////////////////////////////////////////
public class ScreenStartEventSelector: ScreenBase {
    // VARIABLES AND PROPERTIES  ------------------------------------------------------------------

    [Header("ScreenStartEventSelector:")]
    public UILabel m_notificationLabel;
    [SerializeField]
    int _notificationCount = 0;
    /// <summary>
    /// Assigning through this property refreshes the badge at once via UpdateNotification; writing
    /// the backing field directly leaves the label stale.
    /// </summary>
    public int m_notificationCount {
      get { return _notificationCount; }
      set {
        _notificationCount = value;
        UpdateNotification();
      }
    }

    public UIPageDotsScrollBar m_dots; 
    public UIEventStartElement m_prefab;

    // -- Grid & Scrollbar --
    public UIGrid             m_grid;
    public UIScrollView   m_scrollview;
    public UIWidget     m_scrollviewWidget;
    public UIScrollBar    m_scrollbar;
    public UIButton           m_button;
    public UILabel        m_noEventsLabel;

    [HideInInspector]
    public UIEventStartElement[] m_elements;
    [HideInInspector]
    public int               m_elementsCount;

    public UICenterOnChild   m_centerOnChild = null;

    /// <summary>
    /// Frame countdowns where -1 means idle: Repopulate sets m_reposition to 1, and when it runs
    /// out Update sets m_center to 2.
    /// </summary>
    int            m_reposition = -1;
    int                  m_center = -1;
    bool            m_isScrolling = false;

    List<UnlockableStage> m_stages = new List<UnlockableStage>();
    List<UnlockableStage> m_unlockedStages = new List<UnlockableStage>();
    // -------------------------------------------------------------------------------------------

    //
    public void SetActiveDot() {
        // Dots are shown only when there is more than one page.
        NGUITools.SetActive(m_dots.gameObject, m_elements.Length > 1);
        // Maps the scrollbar value (0..1) to the nearest page, e.g. 4 elements and value 0.4 give
        // round(0.4 * 3) = 1.
        var curElement = Mathf.RoundToInt(m_scrollbar.value * (m_elements.Length - 1));
        m_dots.m_dotActive = curElement;
    }
    public void IsScrollingOn() {
        m_isScrolling = true;
    }
    public void IsScrollingOff() {
        m_isScrolling = false;
    }

    protected override void OnEnable() {
        FillEventsList();
    }

    //
    public void FillEventsList() {
        m_stages.Clear();
        foreach (KeyValuePair<string,UnlockableStage> stage in PlayerProfile.gameData.progress.m_stages) {
            if (stage.Value.m_type == StageType.Event && !stage.Value.IsTrainingStage()) {
                // A stage id that appears more than once in the available-challenges array is
                // added once per match.
                for(int i = 0; i < g_Globals.m_availableChallenges.Length; ++i) {
                    if(stage.Value.m_id == g_Globals.m_availableChallenges[i])
                        m_stages.Add(stage.Value);
                }
            }
        }
        Repopulate();
    }
     
    // UNITY CALLBACKS /////////////////////////////////////////////////////////////////////////
    //
    void Start() {
        // Start runs after the first OnEnable, so the initial Repopulate sets the dots by its own
        // direct SetActiveDot call; later scrolling updates them through this handler.
        EventDelegate.Add(m_scrollbar.onChange, this.SetActiveDot);

        m_scrollview.onDragStarted       += IsScrollingOn;
        m_scrollview.onMomentumMove      += IsScrollingOn;
        m_scrollview.onStoppedMoving     += IsScrollingOff;

        NGUITools.SetActive(m_button.gameObject, false);
    }
    //
    void Update() {
        // Trace after Repopulate: the first Update takes 1 to 0, the second takes 0 to -1 and lays
        // out the grid. Three more Updates (2, 1, 0, -1) then center on the first element.
        if(m_reposition >= 0) {
            m_reposition--;
            if (m_reposition < 0) {
                // Each cell is as wide as the visible scroll area, so one element fills one page.
                m_grid.cellWidth = m_scrollviewWidget.width;
                m_grid.repositionNow = true;
                m_center = 2;
            }
        }

        if(m_center >= 0) {
            m_center--;
            if(m_center < 0 && m_elements.Length > 0) {
                m_centerOnChild.CenterOn(m_elements[0].transform);
            }
        }
    }
    // METHODS /////////////////////////////////////////////////////////////////////////////////
    // rebuilds all 
    [ContextMenu( "Repopulate" )]
    void Repopulate() {
        m_scrollview.ResetPosition();
        NGUITools.DestroyChildren(m_grid.transform);

        m_unlockedStages.Clear();
        for(int i = 0; i < m_stages.Count; ++i) {
            // Keeps only stages that are unlocked and still short of their target wins.
            if (m_stages[i].m_unlocked && m_stages[i].m_curWins < m_stages[i].m_tgtWins) {
                m_unlockedStages.Add(m_stages[i]);
            }
        }

        // The "no events" label appears only when nothing passed the filter.
        NGUITools.SetActive(m_noEventsLabel.gameObject, m_unlockedStages.Count <= 0);

        m_elementsCount = m_unlockedStages.Count;
        m_elements      = new UIEventStartElement[m_elementsCount];
        m_dots.m_dotsCount = m_elementsCount;

        for( int i = 0; i < m_elementsCount; ++i ) {

            m_elements[i] = NGUITools.AddChild( m_grid.gameObject, m_prefab.gameObject ).GetComponent<UIEventStartElement>();
            // Index 7 gives "EventStartElement_0007".
            m_elements[i].name   = "EventStartElement_" + i.ToString( "0000" );
            m_elements[i].width  = m_scrollviewWidget.width; 
            m_elements[i].SetupStartEvent(m_unlockedStages[i], i, PlaySelectedEvent);
        }    

        m_reposition = 1; // request for grid reposition and centeron on next frame
        m_scrollview.ResetPosition();
        m_scrollview.UpdateScrollbars();
        SetActiveDot();
    }
    //
    void UpdateNotification() {            
        // update stages notification
        if( m_notificationLabel != null ) {

            // The badge is hidden only when the count is exactly zero.
            NGUITools.SetActive( m_notificationLabel.gameObject, _notificationCount != 0 );  
            m_notificationLabel.text = _notificationCount.ToString();

            // Includes inactive children, so anchored widgets around the label follow its new text
            // size.
            var widgets = m_notificationLabel.GetComponentsInChildren<UIWidget>( true ); 
            foreach( var item in widgets ) {
                item.UpdateAnchors();
            }
        }   
    }
    //
    public void UpdateLocalization() {      
        for( int i = 0; i < m_elementsCount; ++i ) {
            if( m_elements[i] != null ) {
                m_elements[i].UpdateLocalization();
            }               
        }
    }
    //
    void PlaySelectedEvent(UIEventStartElement item) {
        // Ignores taps on a missing element or on a stage that is locked.
        if (item == null || !item.m_stage.m_unlocked) {
            return;
        }

        ManagerUIMain.instance.m_screenUnlockGeneral.Reset();

        ManagerSounds.Play("Button click", 0, 1, 0, 1);
		// Only a positive answer from the card picker confirms the deck and starts the stage in
		// OnlineMultiplayer mode.
		ManagerUIMain.instance.SetupCardPicker( false, true, false,( bool op ) =>
		{ 
			if( op ) {
	        	ManagerUIMain.instance.m_windowCardPicker.ConfirmDeckPlayStage( item.m_stage, GameMode.OnlineMultiplayer );
			}
		} );
    }

    public void ButtonEventList() {
        ManagerSounds.Play("Button click", 0, 1, 0, 1);
        // Passes every stage from FillEventsList, including locked and completed ones that the
        // paged view leaves out.
        ManagerUIMain.instance.SetupEventList(m_stages.ToArray());
    }
}
