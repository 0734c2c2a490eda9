/*
 * AllFinished keeps the base rule that every child must finish, while AnyFinished ends as soon as
 * any child does.
 */
using System.Linq;

class AllFinished : MetaProcessBase
{
}

class AnyFinished : MetaProcessBase
{
    public override bool finished
    {
        get
        {
            return children.Any(val => val.finished);
        }
    }
}
