/*
 * Unity component that holds references to a menu's UI elements and, on Awake, caches the
 * RectTransform of its own GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Tacticsoft;

public class Menu : MonoBehaviour
{
    public Text title; 
    public TableView table;
    public TableView tableNew;
    public List<Button> bottomMenuTabs;
    public Button backButton;

    public RectTransform rectTransform;
    public RectTransform BottomPageBarRectTransform;

    private void Awake()
    {
        // Runs before Start, and replaces any value assigned in the Inspector.
        rectTransform = GetComponent<RectTransform>();
    }
}
