/*
 * Table row cell that exposes an array of CardView components to fill.
 */
using UnityEngine;

public class TripleFriendCard : Tacticsoft.TableViewCell
{
    public CardView[] CardView;
}
