[System.Serializable]
public enum MarkerProgress
{
    /// <summary>
    /// Implicit values 0, 1, 2 follow progress order from locked to complete.
    /// </summary>
    Lock,		//gray
    Unlock,		//color
    Complete	//color + bar at bottom
}
