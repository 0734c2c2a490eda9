 /*
  * Table view cell that wraps one CardView.
  */
 using UnityEngine;
 
 public class CardViewCell : Tacticsoft.TableViewCell
 {
  public CardView view;

  /// <summary>
  /// The identifier is the card type name, so the table reuses a cell only for views of the same
  /// card type.
  /// </summary>
  public override string reuseIdentifier
  {
    get
    {
      return view.cadrType.ToString();
    }
  }

 }
