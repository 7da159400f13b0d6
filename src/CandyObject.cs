/*
 * Base behaviour for every piece on the board. A piece binds to one Cell, glides toward that
 * cell's position each frame, and answers movement and activation queries from its cell and the
 * neighbouring cells. Activation runs from Activate through BurnCoroutine and Burn into the
 * overridable ActivateCoroutine, whose default ends in Kill. A cage absorbs one activation, and
 * the burned and killed flags let each of those stages run only once per candy. Subclasses supply
 * kind and color and override the virtual hooks.
 */
using System.Collections;
using UnityEngine;

public abstract class CandyObject : MonoBehaviour
{
    /// <summary>
    /// Kept paired with Cell.candy by ManualStart and MoveTo.
    /// </summary>
    internal Cell Cell;
    public GameObject cage;
    internal bool Selected;

    /// <summary>
    /// Static counter shared by all candies; it is appended to each name so that names stay
    /// distinct.
    /// </summary>
    private static int nameIndex = 0;
    /// <summary>
    /// Count of running Burn coroutines; any nonzero value makes the candy locked and not Ready.
    /// </summary>
    int locked = 0;
    bool animating, burned, killed, x2;

    public bool Ready
    {
        // Uses exact position equality, which holds once MoveTowards in Update has landed on the
        // cell's position.
        get { return transform.localPosition == Cell.localPosition && locked == 0; }
    }

    public void ManualStart(Cell cell)
    {
        // Names read like "NormalCandy (3x5)12".
        name = string.Format("{0} ({1}x{2}){3}", GetType().Name, cell.column, cell.row, nameIndex++);
        Cell = cell;
        cell.candy = this;
        gameObject.AddComponent<CandyObjectTouch>();
        The.gameLogic.OnCreateCandy(this);
    }

    void Update()
    {
        // At 10 units per second, a candy moved to a cell 1 local unit away arrives after 0.1 s.
        transform.localPosition = Vector3.MoveTowards(transform.localPosition, Cell.localPosition, 10 * Time.deltaTime);
    }

    public abstract ItemKind GetKind();
    public abstract ColorKind GetColor();

    public bool Fit(ItemCount item)
    {
        return CandyHelper.Fit(item, GetKind(), GetColor());
    }

    public bool CanMove()
    {
        // A cage pins the candy whatever its cell allows.
        return !cage && Cell.CanMove();
    }

    public virtual bool CanMoveInternal()
    {
        return true;
    }

    public bool CanFallDown()
    {
        return CanMove() && Cell.Down != null && Cell.Down.candy == null && Cell.Down.CanMove();
    }

    public void CheckFallDown()
    {
        if (CanFallDown())
        {
            MoveTo(Cell.Down);
        }
    }

    public bool CanPossiblyFallDown()
    {
        if (CanMove())
        {
            // Scans the whole column below for any empty cell, even past occupied ones.
            // CanFallDown, by contrast, checks only the cell directly below.
            for (Cell cell = Cell.Down; cell != null; cell = cell.Down)
            {
                if (cell.candy == null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool CanMoveLeft(bool checkSupport)
    {
        Cell left = The.gameLogic.GetCell(Cell.column - 1, Cell.row);
        // With checkSupport, the left cell must be on the bottom row or sit above an occupied
        // cell, so a sideways slide never lands over a gap.
        return CanMove() && left != null && left.candy == null && left.CanMove() && (!checkSupport || left.Down == null || left.Down.candy != null);
    }

    public void MoveLeft()
    {
        MoveTo(The.gameLogic.GetCell(Cell.column - 1, Cell.row));
    }

    /// <summary>
    /// The old cell is cleared before both links point at the new cell; Update handles the visual
    /// catch-up.
    /// </summary>
    void MoveTo(Cell cell)
    {
        Cell.candy = null;
        Cell = cell;
        cell.candy = this;
    }

    public bool IsUnlockedAndReadyOnProgress()
    {
        return !IsLocked() && Ready;
    }

    public bool IsLocked()
    {
        return locked > 0;
    }

    public bool IsLockedSoft()
    {
        return animating;
    }

    public void AnimateIn(float seconds)
    {
        // Sets the soft lock that IsLockedSoft reports until StopAnimating clears it.
        animating = true;
    }

    public void StopAnimating()
    {
        animating = false;
    }

    public bool CanBeActivated()
    {
        return Ready && !IsLocked() && !cage && Cell.IsVisible() && CanBeActivatedInternal();
    }

    public bool CanBeActivated(CandyObject origin)
    {
        // Matches only candies with the same color as origin, and origin must not be null.
        return CanBeActivated() && GetColor() == origin.GetColor();
    }

    public bool CanBeActivatedOne()
    {
        // Random is the color reported by colorless pieces such as Bomb.
        return CanBeActivated() && GetColor() == ColorKind.Random;
    }

    public virtual bool CanBeActivatedInternal()
    {
        return false;
    }

    public virtual void ActivateOne()
    {
        BurnCoroutine(true, BurnKind.Direct);
    }

    public void Activate(int pathLength, BurnKind burnKind, int index = 0, int x2count = 0)
    {
        // A caged candy loses only its cage on this call and survives; a later activation burns
        // it.
        if (!RemoveCage())
        {
            BurnCoroutine(true, burnKind, pathLength, index, x2count);
        }
    }

    public void BurnCoroutine(bool scores, BurnKind burnKind, int pathLength = 1, int index = 0, int x2count = 0)
    {
        // Blocks a second burn from chained activations, for example a balloon reaching itself.
        if (burned)
        {
            return;
        }
        burned = true;
        The.gameLogic.AddToBurned(Cell);
        if (burnKind == BurnKind.Direct)
        {
            // Only direct burns notify the four neighbouring positions; splash burns skip this
            // step.
            The.gameLogic.OnNeighbourKilled4(Cell.column, Cell.row);
        }
        StartCoroutine(Burn(scores, burnKind, pathLength, index, x2count));
    }

    IEnumerator Burn(bool scores, BurnKind burnKind, int pathLength, int index, int x2count)
    {
        // The lock brackets the whole subclass coroutine, so Ready and CanBeActivated stay false
        // while it runs.
        locked++;
        yield return StartCoroutine(ActivateCoroutine(scores, burnKind, pathLength, index, x2count));
        locked--;
    }

    protected virtual IEnumerator ActivateCoroutine(bool scores, BurnKind burnKind, int pathLength, int index, int x2count)
    {
        Kill(burnKind == BurnKind.Direct);
        yield break;
    }

    public void Kill(bool direct)
    {
        // The killed guard keeps game-logic callbacks and effects from firing twice.
        if (killed)
        {
            return;
        }
        killed = true;
        The.gameLogic.OnDestroyCandy(this);
        OnCandyKilled(direct);
        KillEffect();
        // Clears the cell only if it still points at this candy, so a candy that has since moved
        // in is not wiped.
        if (Cell.candy == this)
        {
            Cell.candy = null;
        }
        Destroy(gameObject);
    }

    protected virtual void OnCandyKilled(bool direct)
    {
        Cell.OnCandyKilled();
    }

    protected virtual void KillEffect()
    {
    }

    public void OnNeighbourKilled()
    {
        // A caged candy always reacts, and the Activate call strips its cage. An uncaged candy
        // reacts only when the subclass allows kills by a killer.
        if (cage || CanBeKilledWithKiller())
        {
            Activate(1, BurnKind.Splash);
        }
    }

    public void CheckBurn()
    {
        // Harvest checks wait until the candy has settled and is unlocked.
        if (Ready)
        {
            CheckHarvest();
        }
    }

    protected virtual void CheckHarvest()
    {
    }

    public virtual bool CanExplode()
    {
        return false;
    }

    public virtual bool CanBeKilledWithKiller()
    {
        return false;
    }

    public bool RemoveCage()
    {
        // Uses Unity's null check, so a destroyed or unassigned cage counts as absent.
        if (cage)
        {
            Destroy(cage);
            cage = null;
            return true;
        }
        return false;
    }

    public void AddX2()
    {
        x2 = true;
    }

    public bool IsX2()
    {
        return x2;
    }

    public virtual void AfterMove()
    {
    }

    public int GetObjectEstimatedScore()
    {
        // Example: an own estimate of 3 plus neighbour estimates of 1, 0 and 2 gives 6. Neighbours
        // for which GetCell returns null add nothing.
        int ret = Cell.GetEstimatedScore();
        foreach (var xy in GameLogic.Neighbours4)
        {
            Cell cell = The.gameLogic.GetCell(Cell.column + xy.x, Cell.row + xy.y);
            if (cell != null)
            {
                ret += cell.GetNeighbourEstimatedScore();
            }
        }
        return ret;
    }
}
