/*
 * Manual check of Cell.SelectMany. The combined cell sums two cells, and each logged comparison
 * should print true as either input changes.
 */
using UniRx;

public class Tests
{
    public static void TestReactive()
    {
        var cell1 = new Cell<int>(3);
        var cell2 = new Cell<int>(7);

        var addeddpie = new Cell<ICell<int>>(cell1);

        // The selector ignores v1 and returns cell2, and the result selector adds both values, so
        // 3 and 7 give 10.
        var cell = cell1.SelectMany(v1=>cell2, (v1, v2)=> v1+v2);
        

        var dispose = cell.Bind(val=>Logger.Say("val: " + val));

        Logger.Say(cell.value == 10);
        cell1.value = 5;
        cell1.value = 30;
        Logger.Say(cell.value == 37);
        cell2.value = 40;
        Logger.Say(cell.value == 70);
        
        cell2.value = 100;

        // The checks after this expect value to stay current with no subscriber attached.
        dispose.Dispose();

        Logger.Say(cell.value == 130);

        cell1.value = 666;
        Logger.Say(cell.value == 766);
        cell2.value = 777;
        Logger.Say(cell.value == 1443);

        Logger.Say("finish");

    }
}
