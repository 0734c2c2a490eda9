/*
 * Builds a score leaderboard inside the Noda container. On enable it fills a member list, sorts it
 * by score from high to low, creates one cell per member stacked downward and resizes the
 * container to fit. FirstPosY is shared state: GenerationTable moves it down per cell and flips
 * its sign, so Clear must restore it before the next build.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LeaderboardScript : InstanceBehaviour
{
    public GameObject PrefabCell;
    public GameObject Noda;
    public ConnectionCollector CollectorList = new ConnectionCollector();
    public List<GameObject> ListTemp = new List<GameObject>();
    public List<TournamentMembers> TestList = new List<TournamentMembers>();

    private RectTransform nodarect;
    private float stepY = 170;
    private float FirstPosY = -170;

    // Use this for initialization
    private void Start()
    {
    }

    /// <summary>
    /// Sorts the list in place by score, highest first, with a bubble sort that stops once a pass
    /// makes no swap. Equal scores keep their order, and no cells are created here.
    /// </summary>
    public void InitCell(List<TournamentMembers> listMembers)
    {
        for (var i = 1; i <= listMembers.Count - 1; i++)
        {
            var neadSort = false;
            for (var j = 0; j <= listMembers.Count - i - 1; j++)
            {
                if (listMembers[j].score < listMembers[j + 1].score)
                {
                    var thisI = listMembers[j];
                    listMembers[j] = listMembers[j + 1];
                    listMembers[j + 1] = thisI;
                    neadSort = true;
                }
            }
            if (!neadSort)
            {
                break;
            }
        }
    }

    private void OnEnable()
    {
        nodarect = Noda.GetComponent<RectTransform>();

        // The starting size value is -FirstPosY, which is 170 before any cells exist.
        nodarect.SetSize(745, -(FirstPosY));

        TestList.Add(new TournamentMembers { nickname = "azar", score = 999, userId = "1sd" });
        TestList.Add(new TournamentMembers { nickname = "aziz", score = 508, userId = "1ds" });
        TestList.Add(new TournamentMembers { nickname = "kizek", score = 143, userId = "2fd" });
        TestList.Add(new TournamentMembers { nickname = "arsen", score = 250, userId = "g5g" });
        TestList.Add(new TournamentMembers { nickname = "sasha", score = 632, userId = "kk9" });
        TestList.Add(new TournamentMembers { nickname = "koben", score = 459, userId = "lv6" });
        TestList.Add(new TournamentMembers { nickname = "ustaf", score = 132, userId = "5g5" });

        Clear();
        InitCell(TestList);
        GenerationTable(TestList);
        nodarect.localPosition = new Vector3(0, -nodarect.rect.height);
    }

    public void GenerationTable(List<TournamentMembers> listMembers)
    {
        foreach (var viewTable in listMembers.Where(mem => mem != null))
        {
            var nextCell = Instantiate(PrefabCell);
            var nextCellRect = nextCell.GetComponent<RectTransform>();

            nextCellRect.SetParent(nodarect);
            nextCellRect.localPosition = Vector3.zero;
            // Each cell sits 135 above the running position. From -170 the first cell lands at -35
            // and the second at -205, with each later one 170 lower.
            nextCellRect.localPosition = new Vector3(0, FirstPosY + 135);
            // The rank is the member's index plus one, so the list must already be sorted.
            nextCell.GetComponent<ChempionCell>().Init(viewTable.nickname, viewTable.score.ToString(), (listMembers.IndexOf(viewTable) + 1).ToString(), false);

            ListTemp.Add(nextCell);

            FirstPosY -= stepY;
        }

        // With seven members FirstPosY ends at -170 - 7 * 170 = -1360. Flipped to 1360, it gives
        // the container 1240 as its second size value.
        FirstPosY *= -1;
        nodarect.SetSize(745, FirstPosY - 120);
    }

    private void OnDisable()
    {
        Clear();
    }

    public void Clear()
    {
        // With no cells to remove, this returns before the reset below, so TestList and FirstPosY
        // keep their values.
        if (ListTemp.Count < 1)
        {
            return;
        }

        foreach (var obj in ListTemp.Where(obj => obj != null))
        {
            Destroy(obj);
        }

        TestList.Clear();
        ListTemp.Clear();

        stepY = 170;
        FirstPosY = -170;
    }
}
