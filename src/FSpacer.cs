/*
 * Lays out a container's children in a single row or column centred on the container's origin, and
 * records the resulting rectangle as the spacer's bounds. Each child is measured by type: sprites,
 * nested spacers, labels and buttons each supply a size and anchor. Children added through
 * AddStaticChild are left out of every measurement and placement. UpdatePositions uses the
 * Calculate helpers to size the bounds, then walks the children and places them edge to edge with
 * the spacing and margins between them. Changes to children, spacing or margins set a dirty flag,
 * and HandleUpdate, hooked to Futile's update signal while on stage, reruns the layout only when
 * both that flag and autoUpdate are set.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class FSpacer : FContainer
{
    /// <summary>
    /// Chooses the layout axis: Horizontal gives a row, and any other value gives a column.
    /// </summary>
    protected FSpacerType _type;

    protected float _spacing;
    protected float _marginTop;
    protected float _marginBottom;
    protected float _marginLeft;
    protected float _marginRight;
    /// <summary>
    /// Layout rectangle in this container's local space, with x,y as its bottom-left corner. A
    /// parent spacer reads this spacer's width and height from here when measuring it.
    /// </summary>
    protected Rect _bounds;
    /// <summary>
    /// Set by AddChild and by the spacing and margin setters, and cleared only by HandleUpdate
    /// after it has run a layout.
    /// </summary>
    protected bool _isDirty;
    /// <summary>
    /// Every measuring and placing loop skips these nodes, though they stay in the display list and
    /// are still drawn.
    /// </summary>
    protected List<FNode> _ignoreList = new List<FNode>();

    protected FSprite _debugBackground;

    /// <summary>
    /// Defaults to false, so until it is enabled the owner must call UpdatePositions itself.
    /// </summary>
    protected bool _autoUpdate;

    public FSpacer (FSpacerType type, bool debug = false) : base ()
    {
        _type = type;

        if (debug)
        {
            // Added as a static child so the layout neither measures nor moves it. UpdatePositions
            // only resizes it to the bounds.
            AddStaticChild (_debugBackground = new FSprite ("Blank"));
            _debugBackground.color = new Color (NMRandom.Float (1f), NMRandom.Float (1f), NMRandom.Float (1f));
        }

    }

    public FSpacer (FSpacerType type, float width, float height, bool debug = false) : base ()
    {
        _type = type;

        // A parent spacer measures this size until this spacer runs UpdatePositions, so a
        // childless spacer built this way takes up fixed room in a parent row or column.
        _bounds.width = width;
        _bounds.height = height;

        if (debug)
        {
            AddStaticChild (_debugBackground = new FSprite ("Blank"));
            _debugBackground.color = new Color (NMRandom.Float (1f), NMRandom.Float (1f), NMRandom.Float (1f));
        }

    }

    /// <summary>
    /// Row length is the sum of the children's widths, plus one spacing per gap, plus both side
    /// margins. Example: widths 40 and 60 with spacing 10 and no margins give 40 + 60 + 10 = 110.
    /// Sprite width is used as is, while every other type is multiplied by scaleX.
    /// </summary>
    private float CalculateTotalWidth ()
    {
        float total = 0f;
        int count = 0;

        for (int i=0; i< _childNodes.Count; i++)
        {
            FNode o = _childNodes [i];

            if (_ignoreList.Contains (o))
                continue;

            if (o is FSprite)
            {
                FSprite sprite = o as FSprite;
                total += sprite.width;
            }
            else if (o is FSpacer)
            {
                FSpacer spacer = (o as FSpacer);
                total += spacer.width * spacer.scaleX;
            }
            else if (o is FLabel)
            {
                FLabel label = (o as FLabel);
                total += label.textRect.width * label.scaleX;
            }
            else if (o is FButton)
            {
                FButton button = (o as FButton);
                total += button.sprite.width * button.scaleX;
            }

            // Every non-ignored child is counted here, including a child whose type none of the
            // branches above measures.
            count++;
        }

        // The guard stops an empty container from getting a negative gap of -spacing.
        if (count > 0)
            total += ((float) (count - 1) * _spacing);

        total += _marginLeft;
        total += _marginRight;

        return total;
    }

    /// <summary>
    /// Column height is the sum of the children's heights, plus one spacing per gap, plus the top
    /// and bottom margins.
    /// </summary>
    private float CalculateTotalHeight()
    {
        float total = 0f;
        int count = 0;

        for (int i=0; i< _childNodes.Count; i++)
        {
            FNode o = _childNodes [i];

            if (_ignoreList.Contains (o))
                continue;
            
            if (o is FSprite)
            {
                FSprite sprite = o as FSprite;
                total += sprite.height;
            }
            else if (o is FSpacer)
            {
                FSpacer spacer = (o as FSpacer);
                total += spacer.height * spacer.scaleY;
            }
            else if (o is FLabel)
            {
                FLabel label = (o as FLabel);
                total += label.textRect.height * label.scaleY;
            }
            else if (o is FButton)
            {
                FButton button = (o as FButton);
                total += button.sprite.height * button.scaleY;
            }

            count++;
        }

        if (count > 0)
            total += ((float) (count - 1) * _spacing);

        total += _marginTop;
        total += _marginBottom;

        return total;
    }

    /// <summary>
    /// Returns the highest top edge, found by subtracting the anchored share of the height from y
    /// and then adding the full height. Example: a sprite at y 10 with height 20 and anchorY 0.5
    /// gives 10 - 10 + 20 = 20. If no child is measured, the -99999 start value is returned
    /// unchanged.
    /// </summary>
    private float CalculateTop()
    {
        float top = -99999f;

        for (int i=0; i< _childNodes.Count; i++)
        {
            FNode o = _childNodes [i];

            if (_ignoreList.Contains (o))
                continue;

            float y;

            if (o is FSprite)
            {				
                FSprite sprite = (o as FSprite);
                y = (sprite.y - (sprite.height * sprite.anchorY)) + sprite.height;
                top = Mathf.Max (top, y);
            }
            else if (o is FSpacer)
            {
                FSpacer spacer = (o as FSpacer);
                // A nested spacer's position is treated as its centre, so it uses a fixed 0.5 in
                // place of an anchor.
                y = (spacer.y + (spacer.height * spacer.scaleY * 0.5f));
                top = Mathf.Max (top, y);
            }
            else if (o is FLabel)
            {
                FLabel label = (o as FLabel);
                y = label.y - (label.textRect.height * label.scaleY * label.anchorY) + (label.textRect.height * label.scaleY);
                top = Mathf.Max (top, y);
            }
            else if (o is FButton)
            {
                FButton button = (o as FButton);
                y = button.y - (button.sprite.height * button.scaleY * button.anchorY) + (button.sprite.height * button.scaleY);
                top = Mathf.Max (top, y);
            }
        }

        return top;
    }

    /// <summary>
    /// Returns the lowest bottom edge, y minus the anchored share of the height. It starts at 99999
    /// and returns that value when no child is measured.
    /// </summary>
    private float CalculateBottom()
    {
        float bottom = 99999f;

        for (int i=0; i< _childNodes.Count; i++)
        {
            FNode o = _childNodes [i];

            if (_ignoreList.Contains (o))
                continue;
                        
            float y;

            if (o is FSprite)
            {
                FSprite sprite = (o as FSprite);
                y = (sprite.y - (sprite.anchorY * sprite.height));
                bottom = Mathf.Min (bottom, y);
            }
            else if (o is FSpacer)
            {
                FSpacer spacer = (o as FSpacer);
                y = (spacer.y - (spacer.height * spacer.scaleY * 0.5f));
                bottom = Mathf.Min (bottom, y);
            }
            else if (o is FLabel)
            {
                FLabel label = (o as FLabel);
                y = (label.y - (label.textRect.height * label.scaleY * label.anchorY));
                bottom = Mathf.Min (bottom, y);
            }
            else if (o is FButton)
            {
                FButton button = (o as FButton);
                y = (button.y - (button.sprite.height * button.scaleY * button.anchorY));
                bottom = Mathf.Min (bottom, y);
            }
        }

        return bottom;
    }

    /// <summary>
    /// Returns the leftmost left edge, x minus the anchored share of the width. It starts at 99999
    /// when nothing is measured.
    /// </summary>
    private float CalculateLeft()
    {
        float left = 99999f;

        for (int i=0; i< _childNodes.Count; i++)
        {
            FNode o = _childNodes [i];

            if (_ignoreList.Contains (o))
                continue;

            float x;

            if (o is FSprite)
            {
                FSprite sprite = (o as FSprite);
                x = (sprite.x - (sprite.anchorX * sprite.width));
                left = Mathf.Min (left, x);
            }
            else if (o is FSpacer)
            {
                FSpacer spacer = (o as FSpacer);
                x = (spacer.x - (spacer.width * spacer.scaleX * 0.5f));
                left = Mathf.Min (left, x);
            }
            else if (o is FLabel)
            {
                FLabel label = (o as FLabel);
                x = (label.x - (label.textRect.width * label.scaleX * label.anchorX));
                left = Mathf.Min (left, x);
            }
            else if (o is FButton)
            {
                FButton button = (o as FButton);
                x = (button.x - (button.sprite.width * button.scaleX * button.anchorX));
                left = Mathf.Min (left, x);
            }
        }

        return left;
    }

    /// <summary>
    /// Returns the rightmost right edge: the left edge plus the full scaled width.
    /// </summary>
    private float CalculateRight()
    {
        float right = -99999f;

        for (int i=0; i< _childNodes.Count; i++)
        {
            FNode o = _childNodes [i];

            if (_ignoreList.Contains (o))
                continue;

            float x;

            if (o is FSprite)
            {
                FSprite sprite = (o as FSprite);
                x = (sprite.x - (sprite.width * sprite.anchorX)) + sprite.width;
                right = Mathf.Max (right, x);
            }
            else if (o is FSpacer)
            {
                FSpacer spacer = (o as FSpacer);
                x = (spacer.x + (spacer.width * spacer.scaleX * 0.5f));
                right = Mathf.Max (right, x);
            }
            else if (o is FLabel)
            {
                FLabel label = (o as FLabel);
                x = label.x - (label.textRect.width * label.scaleX * label.anchorX) + (label.textRect.width * label.scaleX);
                right = Mathf.Max (right, x);
            }
            else if (o is FButton)
            {
                FButton button = (o as FButton);
                x = button.x - (button.sprite.width * button.scaleX * button.anchorX) + (button.sprite.width * button.scaleX);
                right = Mathf.Max (right, x);
            }
        }

        return right;
    }

    /// <summary>
    /// Recomputes _bounds on both axes and then moves the children. Any width or height set earlier
    /// is overwritten here. It must run after children, spacing or margins change, either called
    /// directly or through HandleUpdate.
    /// </summary>
    public void UpdatePositions ()
    {
        // A row (Horizontal) sets only x on its children and a column only y. The other axis keeps
        // the children's current positions, which decide the bounds on that axis.
        if (_type == FSpacerType.Horizontal)
        {
            float totalWidth = CalculateTotalWidth ();
            float bottom = CalculateBottom ();

            // Centres the row on the origin, so its left edge is minus half the total width.
            _bounds.x = -totalWidth * 0.5f;
            // The cross axis follows wherever the children already are, padded by the bottom and
            // top margins.
            _bounds.y = (bottom - _marginBottom);
            _bounds.width = totalWidth;
            _bounds.height = CalculateTop () - bottom + _marginTop + _marginBottom;

            // posX tracks the left edge of the next child. With widths 40 and 60, spacing 10 and
            // anchor 0.5, posX starts at -55. The first child goes to -35, posX moves to -5, and
            // the second child goes to 25, ending at 55.
            float posX = -_bounds.width * 0.5f + _marginLeft;

            for (int i=0; i< _childNodes.Count; i++)
            {
                FNode o = _childNodes [i];

                if (_ignoreList.Contains (o))
                    continue;

                if (o is FSprite)
                {
                    FSprite sprite = (o as FSprite);

                    // The anchor offset puts the sprite's left edge exactly at posX, whatever its
                    // anchorX.
                    sprite.x = posX + (sprite.width * sprite.anchorX);

                    posX += sprite.width + _spacing;
                }
                else if (o is FSpacer)
                {
                    FSpacer spacer = (o as FSpacer);
                    // A spacer child is positioned by its centre, matching how the Calculate
                    // helpers measure it.
                    spacer.x = posX + (spacer.width * spacer.scaleX * 0.5f);

                    posX += (spacer.width * spacer.scaleX) + _spacing;
                }
                else if (o is FLabel)
                {
                    FLabel label = (o as FLabel);
                    label.x = posX + (label.textRect.width * label.scaleX * label.anchorX);

                    posX += label.textRect.width * label.scaleX + _spacing;
                }
                else if (o is FButton)
                {
                    FButton button = (o as FButton);
                    button.x = posX + (button.sprite.width * button.scaleX * button.anchorX);

                    posX += button.sprite.width * button.scaleX + _spacing;
                }
            }
        }
        else
        {
            float left = CalculateLeft ();
            float totalHeight = CalculateTotalHeight ();

            // In a column the horizontal extent comes from the children's current x positions,
            // padded by the side margins.
            _bounds.x = left - _marginLeft;
            _bounds.y = -totalHeight * 0.5f;
            _bounds.width = CalculateRight () - left + _marginLeft + _marginRight;
            _bounds.height = totalHeight;

			// posY tracks the bottom edge of the next child, starting at the bottom of the centred
			// column.
			float posY = -_bounds.height * 0.5f + _marginBottom; 
            
            // The walk runs from the last child to the first, so the first child added ends up on
            // top. Example: with heights 30 then 50, spacing 10 and anchor 0.5, the 50 child goes
            // to y -20, posY moves to 15, and the 30 child goes to 30.
            for (int i=_childNodes.Count-1; i>=0; i--)
            {
                FNode o = _childNodes [i];
                if (_ignoreList.Contains (o))
                    continue;

                if (o is FSprite)
                {
                    FSprite sprite = (o as FSprite);

                    sprite.y = posY + (sprite.height * sprite.anchorY);

                    posY += sprite.height + _spacing;
                }
                else if (o is FSpacer)
                {
                    FSpacer spacer = (o as FSpacer);
                    spacer.y = posY + ((spacer.height * spacer.scaleY) * 0.5f);

                    posY += (spacer.height * spacer.scaleY) + _spacing;
                }
                else if (o is FLabel)
                {
                    FLabel label = (o as FLabel);
                    label.y = posY + label.textRect.height * label.scaleY * label.anchorY;

                    posY += label.textRect.height * label.scaleY + _spacing;
                }
                else if (o is FButton)
                {
                    FButton button = (o as FButton);
                    button.y = posY + (button.sprite.height * button.scaleY * button.anchorY);

                    posY += button.sprite.height * button.scaleY + _spacing;
                }
            }			
        }

        // Only the background's size follows the bounds; this method does not move it.
        if (_debugBackground != null)
        {
            _debugBackground.width = _bounds.width;
            _debugBackground.height = _bounds.height;
        }
    }

    public bool autoUpdate
    {
        get
        {
            return _autoUpdate;
        }
        set
        {
            _autoUpdate = value;
        }
    }
	
    /// <summary>
    /// Each frame's update reaches HandleUpdate only while the spacer is on stage.
    /// </summary>
    public override void HandleAddedToStage()
    {
        Futile.instance.SignalUpdate += HandleUpdate;
        base.HandleAddedToStage();
    }

    /// <summary>
    /// Unsubscribing keeps a spacer that has been removed from running layouts.
    /// </summary>
    public override void HandleRemovedFromStage()
    {
        Futile.instance.SignalUpdate -= HandleUpdate;
        base.HandleRemovedFromStage();
    }

    /// <summary>
    /// Rect is a struct, so this returns a copy, and changing it does not alter the spacer.
    /// </summary>
    public Rect bounds
    {
        get
        {
            return _bounds;
        }
    }

    /// <summary>
    /// top, bottom, left and right are local to this container and ignore its own position and
    /// scale.
    /// </summary>
    public float top
    {
        get
        {
            return _bounds.y + _bounds.height;
        }
    }

    public float bottom
    {
        get
        {
            return _bounds.y;
        }
    }

    public float left
    {
        get
        {
            return _bounds.x;
        }
    }

    public float right
    {
        get
        {
            return _bounds.x + _bounds.width;
        }
    }

    /// <summary>
    /// The setter does not mark the spacer dirty. The next UpdatePositions replaces the value it
    /// sets.
    /// </summary>
    public virtual float width
    {
        get
        {
            return _bounds.width;
        }
        set
        {
            _bounds.width = value;
        }
    }

    public virtual float height
    {
        get
        {
            return _bounds.height;
        }
        set
        {
            _bounds.height = value;
        }
    }

    public float halfWidth
    {
        get
        {
            return _bounds.width * 0.5f;
        }
    }

    public float halfHeight
    {
        get
        {
            return _bounds.height * 0.5f;
        }
    }

    /// <summary>
    /// Because this method hides the base one with new, a call made through an FContainer reference
    /// reaches base.AddChild directly and does not set the dirty flag.
    /// </summary>
    public new void AddChild (FNode childNode)
    {
        _isDirty = true;
        base.AddChild (childNode);
    }

    /// <summary>
    /// The node is shown but is never measured or positioned by the layout.
    /// </summary>
    public void AddStaticChild (FNode childNode)
    {
        _ignoreList.Add (childNode);
        base.AddChild (childNode);
    }

    public FSpacerType type
    {
        get
        {
            return _type;
        }
        // Changing the axis does not mark the spacer dirty, so the new axis applies at the next
        // layout that something else triggers.
        set
        {
            _type = value;
        }
    }
		
    public float spacing
    {
        get
        {
            return _spacing;
        }
        // Spacing and every margin setter below mark the spacer dirty, so the next update
        // reapplies the layout when autoUpdate is on.
        set
        {
            _spacing = value;
            _isDirty = true;
        }
    }

    public float marginTop
    {
        get
        {
            return _marginTop;
        }
        set
        {
            _marginTop = value;
            _isDirty = true;
        }
    }

    public float marginBottom
    {
        get
        {
            return _marginBottom;
        }
        set
        {
            _marginBottom = value;
            _isDirty = true;
        }
    }

    public float marginLeft
    {
        get
        {
            return _marginLeft;
        }
        set
        {
            _marginLeft = value;
            _isDirty = true;
        }
    }

    public float marginRight
    {
        get
        {
            return _marginRight;
        }
        set
        {
            _marginRight = value;
            _isDirty = true;
        }
    }

    /// <summary>
    /// Runs each frame while the spacer is on stage. It lays out at most once per pending change.
    /// </summary>
    virtual public void HandleUpdate ()
    {
        if (_isDirty && _autoUpdate)
        {
            UpdatePositions ();
            // The flag clears only after a layout. A change made while autoUpdate is off stays
            // pending and is applied on the first update after autoUpdate is turned on.
            _isDirty = false;
        }
    }

}
