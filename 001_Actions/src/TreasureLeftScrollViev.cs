/*
 * Sizes a card container to this panel and works out how many cards fit on one line. It can then
 * fill a grid of card copies under Noda.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class TreasureLeftScrollViev : MonoBehaviour
{


	private GameObject[,] CardOnBoard;
	public GameObject InputCard;
	public int[] CardNumber;
	public string[] lvlCards;
	public string[] Abilcard;
    public string[] CheastIconName;
    public string[] Pet1IcnName;
    public string[] Pet2IcoName;
    public float UpOffset;
	public float bottomOfset;
	public GameObject Noda;

    private float TampWidth, TampWidthCard;
	private float TampHeight, TampHeightCard;
	private int CountCardOnOneLine;
	private int LastIndex;



    private void ResizeLeftScroll()
    {
        // Matches Noda's width to this panel and keeps its current height.
        RectTransformUtils.SetSize(Noda.GetComponent<RectTransform>(), GetComponent<RectTransform>().rect.width, Noda.GetComponent<RectTransform>().rect.height);

        TampWidth = GetComponent<RectTransform>().rect.width;
        TampWidthCard = InputCard.GetComponent<RectTransform>().rect.width;

        TampHeight = GetComponent<RectTransform>().rect.height;
        TampHeightCard = InputCard.GetComponent<RectTransform>().rect.height;
        Logger.Say(Math.Truncate(TampWidth / TampWidthCard));


        // For example, a 1000-wide panel and 200-wide cards give truncate(5) - 1 = 4 per line.
        CountCardOnOneLine = Convert.ToInt32(Math.Truncate(TampWidth / TampWidthCard)) - 1;

    }

	/// <summary>
	/// Makes CardNumber.Length / CountCardOnLine + 1 rows, using integer division. For example, 10
	/// cards at 4 per line give 3 rows filled 4, 4 and 2. CountCardOnLine must be positive, because
	/// zero makes that division throw.
	/// </summary>
	private void CreateCard(int CountCardOnLine)
	{
	
		int TampEditCardIndex = 0;
		int TampDaleCardIndex = 0;
        
        float StartPosX = TampHeightCard  + bottomOfset;


        for (int i = 0; i < (Convert.ToInt32(CardNumber.Length / CountCardOnLine) + 1); i++)
		{
          
            for (int j = 0; j < CountCardOnLine; j++)
			{
                // Stops placing cards once every entry of CardNumber has one, so the last row can
                // be partial.
                if (TampEditCardIndex < CardNumber.Length)
                {
                    // Records the column of the most recently placed card.
                    LastIndex = j;

                        CardOnBoard[i, j] = Instantiate(InputCard);
                        CardOnBoard[i, j].transform.parent = Noda.transform;

                        TampDaleCardIndex = i + 1;
                        TampEditCardIndex++;

                    // Every copy starts at Noda's local origin.
                    CardOnBoard[i, j].GetComponent<RectTransform>().localPosition = new Vector3(0,0,0);
                    

                }
			}
		}
        // Noda keeps its width and gets a height of 200.
        RectTransformUtils.SetSize(Noda.GetComponent<RectTransform>(), Noda.GetComponent<RectTransform>().rect.width, 200);

    }
   
	void Awake()
    {
        ResizeLeftScroll();
	}

	// Update is called once per frame
	void Update()
    {
	
	}
}
