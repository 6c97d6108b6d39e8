/*
 * Holds two grid positions as a candidate swap, along with a count of reports. It has checks for
 * shared rows or columns and for adjacency, and ways to get the partner position or the lower and
 * higher position of the two.
 */
using UnityEngine;

public class SwapPair : Object
{
    public Vector2 firstPos { get; private set; }
    public Vector2 secondPos { get; private set; }

    /// <summary>
    /// Set back to 0 by SetPair and ResetReport. FinishedReporting turns true after one Report.
    /// </summary>
    public int reported;
    public SwapPair()
    {
        
    }

    public void SetPair(Vector2 p1, Vector2 p2)
    {
        firstPos = p1;
        secondPos = p2;
        reported = 0;
    }
    
    public bool HasPos(Vector2 p)
    {
        if (firstPos == p) {
            return true;
        }

        if (secondPos == p) {
            return true;
        }

        return false;
    }

    public bool FinishedReporting()
    {
        if (reported >= 1) {
            return true;
        }
        return false;
    }

    public void Report()
    {
        reported++;
    }

    public void ResetReport()
    {
        reported = 0;
    }
    
    public bool IsHorizontalPair()
    {
        if (firstPos.y == secondPos.y) {
            return true;
        }
        return false;
    }
    
    public bool IsVerticalPair()
    {
        if (firstPos.x == secondPos.x) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Valid only when the two positions share a row or column and are exactly 1 apart. Diagonal
    /// pairs keep dist at 0, and identical positions give 0 too, so both are invalid.
    /// </summary>
    public bool IsValidPair()
    {
        float dist = 0;
        if (IsHorizontalPair()) {
            dist = firstPos.x - secondPos.x;
        }
        
        if (IsVerticalPair()) {
            dist = firstPos.y - secondPos.y;
        }
        
        dist = Mathf.Abs(dist);
        if (dist == 1) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns firstPos for any position that is not firstPos, even one outside the pair.
    /// </summary>
    public Vector2 GetOther(Vector2 pos)
    {
        if (firstPos == pos) {
            return secondPos;
        }

        return firstPos;
    }

    /// <summary>
    /// Gives the smaller x for a horizontal pair and the smaller y for a vertical pair. A diagonal
    /// pair returns firstPos.
    /// </summary>
    public Vector2 GetLowerPos()
    {
        Vector2 lowerPos = firstPos;
        if (IsHorizontalPair()) {
            //Find lower x
            if (firstPos.x > secondPos.x) {
                lowerPos = secondPos;
            }
        }
        
        if (IsVerticalPair()) {
            //Find lower y
            if (firstPos.y > secondPos.y) {
                lowerPos = secondPos;
            }
        }

        return lowerPos;
    }
    
    public Vector2 GetHigherPos()
    {
        Vector2 higherPos = firstPos;
        if (IsHorizontalPair()) {
            //Find higher x
            if (firstPos.x < secondPos.x) {
                higherPos = secondPos;
            }
        }
        
        if (IsVerticalPair()) {
            //Find higher y
            if (firstPos.y < secondPos.y) {
                higherPos = secondPos;
            }
        }

        return higherPos;
    }
}
