/*
 * Singleton on-screen debug log. It appends styled event tags or plain strings to one text field,
 * separated by a configurable symbol, and can move the field's top edge between an expanded
 * position and its starting one. The first instance survives scene loads. When it is turned off in
 * the inspector, the window is hidden and every public method returns at once.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TMPro;


public class DebugWindow : MonoBehaviour
{
    public static DebugWindow Instance;


    [SerializeField] private List<DebugLetterStyle> debugLetters;

    [SerializeField] private bool _isTurnedOn;

    [SerializeField] private GameObject _debugWindowsParent;

    [SerializeField] private TextMeshProUGUI debugWindowText;
    [SerializeField] private RectTransform debugFieldRTr;

    private float debugFieldShrinkedTop;

    [SerializeField] private string splitSymbol = ",";
    [SerializeField] private float debugFieldExpandedTop = 10;


    private void Awake()
    {
        // Any later instance destroys its whole GameObject and returns before touching Instance or
        // the text.
        if ( Instance != null )
        {
            Destroy( gameObject );
            return;
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad( gameObject );

            debugWindowText.text = string.Empty;

            // The stored value is the negated top offset, for example 200 for an offsetMax.y of
            // -200. Shrink negates it again to restore the original top.
            debugFieldShrinkedTop = -debugFieldRTr.offsetMax.y;

            if (!_isTurnedOn)
            {
                _debugWindowsParent.SetActive(false);
            }
        }
    }

    private DebugLetterStyle GetDebugLetterStyleByEvent( DebugEvent debugEvent )
    {
        // The first style whose DebugEvent matches is used and later duplicates are ignored. A
        // missing style logs an error and makes Write skip the event.
        var debugLetter = debugLetters.FirstOrDefault( dl => dl.DebugEvent == debugEvent );

        if ( debugLetter != null )
        {
            return debugLetter;
        }
        else
        {
            Debug.LogErrorFormat( "Cannot find debug letter style with debug event: {0}", debugEvent );
            return null;
        }
    }


    public void Write( DebugEvent debugEvent )
    {
        if ( !_isTurnedOn ) return;

        var debugLetterStyle = GetDebugLetterStyleByEvent( debugEvent );


        if (debugLetterStyle == null)
        {
            return;
        }


        var taggedString = debugLetterStyle.GetTextWrappedInTag();

        // The separator is placed only between entries, so the first entry has none in front of
        // it.
        if ( !string.IsNullOrEmpty( debugWindowText.text ) )
            debugWindowText.text += splitSymbol;

        debugWindowText.text += taggedString;
        }

    public void Write( string targetString )
    { 
        if ( !_isTurnedOn ) return;

        if ( !string.IsNullOrEmpty( debugWindowText.text ) )
            debugWindowText.text += splitSymbol;

        debugWindowText.text += targetString;
    }


    public void Expand()
    {
        if ( !_isTurnedOn ) return;

        debugFieldRTr.offsetMax = new Vector2( debugFieldRTr.offsetMax.x, -debugFieldExpandedTop );
    }


    public void Shrink()
    {
        if ( !_isTurnedOn ) return;

        debugFieldRTr.offsetMax = new Vector2( debugFieldRTr.offsetMax.x, -debugFieldShrinkedTop );
    }



    /// <summary>
    /// Inspector-listed style for one debug event. Until the hidden flag is set, deserialization
    /// resets the tag to black at size 30 and then sets the flag, so once the flag is saved, edited
    /// values are kept.
    /// </summary>
    [System.Serializable]
    public class DebugLetterStyle : TextMeshProParameterWithTag
    {
        public DebugEvent DebugEvent;
        
        [SerializeField, HideInInspector] private bool hasAlreadyBeenSerialized;

        public override void OnAfterDeserialize()
        {
            if(hasAlreadyBeenSerialized) return;

            Tag.Color = Color.black;
            Tag.Size = 30;

            hasAlreadyBeenSerialized = true;
        }
    }
}
