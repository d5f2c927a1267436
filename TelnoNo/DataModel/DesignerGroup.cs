/*
 * Keeps an ordered list of child graphics and makes that list behave as one unit in a design
 * document. Operations on the group, such as rotation, colour and line changes, bound updates,
 * follower handling, document interest, persistence and rendering, are applied to the group itself
 * and then passed down to each child, often recursively into child groups. Insertion gives each
 * child a name unique among its siblings and records repeaters in a separate list. Removal unlinks
 * the child's follower, repeater entry and descendants. The insert and remove paths that take a
 * view also refresh bounds and parse trees, post refresh notifications and register the opposite
 * call with the undo manager.
 */
using System;

using NextStep;

namespace TelnoNo.DataModel
{
public class DesignerGroup : DesignerBlock
{
/// <summary>
/// Reusable buffer that bounds3DForGraphics fills and returns, so each call overwrites the result
/// of the previous one.
/// </summary>
protected ThreeDBlock _scratchpad3DBounds;
/// <summary>
/// Associations built by addAssociationsForGraphic, each pairing a 3D child acting as master with a
/// newly added 3D graphic.
/// </summary>
protected Vector _associations;
/// <summary>
/// The repeater children, kept alongside _graphics; _groupFlags.preferredRepeater is an index into
/// this list, so it must be revalidated whenever an entry is removed.
/// </summary>
protected Vector _repeaters;
/// <summary>
/// Ordered child graphics; most loops walk it from the last index down to zero.
/// </summary>
protected Vector _graphics;

/// <summary>
/// Holds the group's display flags plus its identifier, the preferred repeater index (-1 for none)
/// and the stroke setting cached during 2D manipulation.
/// </summary>
protected Definitions.__grpFlags _groupFlags;

/// <summary>
/// Built lazily on first use by sufficesCharacterSet and shared by all groups.
/// </summary>
static NSMutableCharacterSet _sufficesCharacterSet = null;
/// <summary>
/// Counter shared by every group; each initialised group takes the current value and the counter
/// then advances by one.
/// </summary>
static int _nextIdentifier = 0;

/// <summary>
/// Option value for the Foundation string search that makes rangeOfCharacterFromSet scan from the
/// end of the string toward its start.
/// </summary>
private const int NSBackwardsSearch = 4;


/// <summary>
/// Forwards the reason to every child, last child first, by sending the logWithReason: selector.
/// </summary>
public override void xlogWithReason(NSString reason)
{
    int count = _graphics.count();

    while (count-- > 0)
        _graphics.objectAtIndex(count)
            .call(new SEL("logWithReason:"), new object[] { reason });
}

public virtual void debug(NSString string_)
{}

public virtual void setGraphics(Vector graphics)
{
    _graphics = graphics;
}

/// <summary>
/// The set contains the decimal digits and the space character, which are exactly the characters
/// stripTrailingNumbersFrom removes from the end of a name.
/// </summary>
public static NSMutableCharacterSet sufficesCharacterSet()
{
    // Built only on the first call; later calls reuse the same instance.
    if (!_sufficesCharacterSet)
    {
        _sufficesCharacterSet =
            (NSMutableCharacterSet)new NSMutableCharacterSet().init();

        _sufficesCharacterSet.formUnionWithCharacterSet(
            NSCharacterSet.decimalDigitCharacterSet());

        _sufficesCharacterSet.addCharactersInString(" ");
    }

    return _sufficesCharacterSet;
}

/// <summary>
/// Post-increment, so the first group gets 0, the next gets 1, and so on.
/// </summary>
public static int nextIdentifier()
{
    return _nextIdentifier++;
}

/// <summary>
/// Releases all four owned containers; dealloc and initWithinDocument both call it before the
/// fields are dropped or replaced.
/// </summary>
public virtual void clearGroup()
{
    conditionalRelease(_graphics);
    conditionalRelease(_repeaters);
    conditionalRelease(_associations);
    conditionalRelease(_scratchpad3DBounds);
}

public override void dealloc()
{
    clearGroup();
    base.dealloc();
}

/// <summary>
/// The root group is hidden and cannot be selected or deleted. isVisibleForView still returns true
/// while showsContainedObjects is set, so its contents keep drawing.
/// </summary>
public virtual void setupAsRootObjectOfDocument(DesignerDocument document)
{
    addInterestedDocument(document);

    setShowsDimensions(false);

    setIsSelectable(false);
    setIsDeleteable(false);
    setIsVisible(false);
}

/// <summary>
/// Base initialisation runs first, then any containers still held are released before fresh ones
/// are created.
/// </summary>
public override DesignerNode initWithinDocument(DesignerDocument document)
{
    base.initWithinDocument(document);
    clearGroup();

    _graphics = Vector.vector();
    _scratchpad3DBounds = (ThreeDBlock)new ThreeDBlock().init();

    // Followers get no repeater or association lists; only non-follower groups keep those lists.
    if (!isFollower())
    {
        _repeaters = Vector.vector();
        _associations = Vector.vector();
    }

    setShowsName(false);

    setDrawsFill(false);
    setDrawsStroke(false);

    setPropagatesLine(true);
    setPropagatesFill(true);

    setShowsContainedNames(true);
    setShowAsOneObjectInBOM(false);
    setShowsContainedObjects(true);
    setSnapsToContainedObjects(true);
    setShowsContainedDimensions(true);
    setContainedObjectSelectability(true);
    // Starts with a zero 2D rectangle, so the real 2D bounds come only from later updates.
    set2DBounds_inView(Constants_DI.DPZeroRect, null);

    // The scratchpad block is parented to this group, so bounds computed in it belong to this
    // group.
    _scratchpad3DBounds.setParent(this, true);

    _groupFlags.identifier = nextIdentifier();

    // -1 marks that no repeater is preferred yet; preferredRepeater returns null for it.
    _groupFlags.preferredRepeater = -1;

    return this;
}

/// <summary>
/// Empties this group by removing children from the last index down, then appends a copy of each
/// source graphic made for the given document, so the original order is kept.
/// </summary>
public virtual void copyGraphics(Vector graphics, DesignerDocument document)
{
    int count = _graphics.count();
    int n = graphics.count();

    while (count > 0)
        removeGraphicAtIndex(count -= 1);
    for (int i = 0; i < n; i++)
    {
        DesignerGraphic graphic = (DesignerGraphic)graphics.objectAtIndex(i);

        graphic = graphic.copyIntoDocument(document);

        insertGraphic(graphic, _graphics.count());
    }
}

/// <summary>
/// Copies base state, document interest and the shown display flags onto the new group.
/// </summary>
public override void copyCommonBitsTo(NSObject newObject)
{
    DesignerGroup group = (DesignerGroup)newObject;

    base.copyCommonBitsTo(group);
    group.addDocumentsFromGroup(this);

    group.setShowsContainedNames(_groupFlags.showsContainedNames);
    group.setShowAsOneObjectInBOM(_groupFlags.showAsOneObjectInBOM);
    group.setShowsContainedObjects(_groupFlags.showsContainedObjects);
    group.setSnapsToContainedObjects(_groupFlags.snapsToContainedObjects);
    group.setShowsContainedDimensions(_groupFlags.showsContainedDimensions);

    group.setAppearsOnlyInCuttingDiagrams(appearsOnlyInCuttingDiagrams());

    // A follower is made for the copy only when the source counts as one BOM object, is not itself
    // a follower and does not lie inside the document's cutting list.
    if (showAsOneObjectInBOM() && !isFollower() &&
        !documentData().cuttingList().isEqualToOrAncestorOf(this))
    {
        group.createFollowerWithinDocument(document(), false);
    }
}

/// <summary>
/// The copy must be initialised before common bits and children are copied, because
/// initWithinDocument creates the empty child list that copyGraphics fills.
/// </summary>
public override DesignerGraphic copyIntoDocument(DesignerDocument document)
{
    DesignerGroup graphic = (DesignerGroup)class_alloc();

    graphic.initWithinDocument(document);
    copyCommonBitsTo(graphic);

    graphic.copyGraphics(_graphics, document);

    return graphic;
}

/// <summary>
/// The zone argument is unused; the copy is always made into this group's own document.
/// </summary>
public override NSObject copyWithZone(NSZone zone)
{
    return copyIntoDocument(document());
}

public override int identifier()
{
    return _groupFlags.identifier;
}

/// <summary>
/// After the base call makes a follower for the group itself, a recursive call also gives each
/// child a follower, while a non-recursive call removes the children's followers so that only the
/// group stands for them.
/// </summary>
public override void createFollowerWithinDocument(DesignerDocument document, bool recursively)
{
    Vector graphicArray = graphics();
    // A null child list gives a count of 0, so only the base call runs.
    int count = graphicArray != null ? graphicArray.count() : 0;

    base.createFollowerWithinDocument(document, recursively);

    while (count-- > 0)
    {
        DesignerGraphic graphic = (DesignerGraphic)
                                  graphicArray.objectAtIndex(count);

        if (recursively)
            graphic.createFollowerWithinDocument(document, recursively);
        else
            graphic.removeFollowerWithinDocument(document, recursively);
    }
}

/// <summary>
/// Mirror of createFollowerWithinDocument: a non-recursive removal hands followers back to the
/// children so they appear individually once the group's own follower is gone.
/// </summary>
public override void removeFollowerWithinDocument(DesignerDocument document, bool recursively)
{
    Vector graphicArray = graphics();

    base.removeFollowerWithinDocument(document, recursively);

    int count = graphicArray.count();

    while (count-- > 0)
    {
        DesignerGraphic graphic = (DesignerGraphic)graphicArray.objectAtIndex(count);

        if (recursively)
            graphic.removeFollowerWithinDocument(document, recursively);
        else
            graphic.createFollowerWithinDocument(document, recursively);
    }
}

/// <summary>
/// Always strips followers from every child, but removes the group's own follower only when it
/// counts as one object in the BOM.
/// </summary>
public void removeFollowersWithinDocument(DesignerDocument document, bool recursively)
{
    Vector graphicArray = graphics();
    int count = graphicArray.count();

    if (showAsOneObjectInBOM())
        base.removeFollowerWithinDocument(document, recursively);

    while (count-- > 0)
    {
        DesignerGraphic graphic =
            (DesignerGraphic)graphicArray.objectAtIndex(count);

        graphic.removeFollowerWithinDocument(document, recursively);
    }
}

/// <summary>
/// Updates the group's own follower orientation first, then each child's.
/// </summary>
public override void updateFollowerOrientationNow(bool now)
{
    int count = _graphics.count();

    base.updateFollowerOrientationNow(now);

    while (count-- > 0)
    {
        DesignerGraphic graphic =
            (DesignerGraphic)_graphics.objectAtIndex(count);

        graphic.updateFollowerOrientationNow(now);
    }
}

/// <summary>
/// Fits this group and its ancestors to their contents before reparsing, so the parse trees see the
/// new bounds.
/// </summary>
public void updateParseTreesForNewParent()
{
    shrinkToFitUpward();
    reparse();
    reverseParse();
}

public void addGraphicAndUpdateParseTreesForNewParent(DesignerGraphic graphic)
{
    insertGraphic(graphic, 0);

    updateParseTreesForNewParent();
}

/// <summary>
/// Each graphic is inserted at index 0, so the array order is reversed in the group: inserting [A,
/// B, C] gives [C, B, A] in front of any existing children.
/// </summary>
public void addGraphicsAndUpdateParseTreesForNewParent(NSArray graphics)
{
    int i, count = graphics.count();

    for (i = 0; i < count; i++)
    {
        DesignerGraphic graphic =
            (DesignerGraphic)graphics.objectAtIndex(i);

        insertGraphic(graphic, 0);
    }

    updateParseTreesForNewParent();
}

public Vector repeaters()
{
    return _repeaters;
}

/// <summary>
/// Returns null when no repeater is preferred (-1) or the list is empty; otherwise it indexes
/// directly, which relies on assureValidPreferredRepeater having kept the index in range.
/// </summary>
public DesignerRepeater preferredRepeater()
{
    return _groupFlags.preferredRepeater >= 0 && _repeaters.count() > 0
        ? (DesignerRepeater)_repeaters.
        objectAtIndex(_groupFlags.preferredRepeater)
        : null;
}

/// <summary>
/// Clamps the preferred index: a value past the end, or a negative one while repeaters exist,
/// becomes 0, or -1 if there are none. With 3 repeaters, index 3 becomes 0; with no repeaters, any
/// index of 0 or more becomes -1.
/// </summary>
public void assureValidPreferredRepeater()
{
    int repeaterCount = _repeaters.count();

    if (_groupFlags.preferredRepeater >= repeaterCount ||
        _groupFlags.preferredRepeater < 0 && repeaterCount > 0)
    {
        _groupFlags.preferredRepeater = repeaterCount > 0 ? 0 : -1;
    }
}

/// <summary>
/// Advances and wraps around the list. With 3 repeaters and index 2, the index becomes 3, is reset
/// to 0, and the first repeater is returned.
/// </summary>
public DesignerRepeater nextPreferredRepeater()
{
    _groupFlags.preferredRepeater++;
    assureValidPreferredRepeater();

    return preferredRepeater();
}

/// <summary>
/// Scans from the end, so when several entries compare equal the lowest matching index is kept. If
/// none matches, the previous preference stays.
/// </summary>
public void setPreferredRepeater(DesignerRepeater preferredRepeater)
{
    int i = _repeaters.count();

    while (i-- > 0)
    {
        DesignerRepeater repeater =
            (DesignerRepeater)_repeaters.objectAtIndex(i);

        if (repeater.isEqualTo(preferredRepeater))
            _groupFlags.preferredRepeater = i;
    }
}

/// <summary>
/// Updates repeaters found directly or inside nested groups; all other children are left untouched.
/// </summary>
public void updateRepeaters()
{
    int count = _graphics.count();

    while (count-- > 0)
    {
        DesignerNode node = (DesignerNode)_graphics.objectAtIndex(count);

        if (node.isRepeater())
            node.updateRepeater();
        else if (node.isGroup())
            ((DesignerGroup)node).updateRepeaters();
    }
}

/// <summary>
/// Wraps an existing child in a new repeater that takes over the child's slot in the list. The
/// child's index is read before the replacement.
/// </summary>
public DesignerRepeater addRepeaterFor(DesignerGraphic graphic, char repeaterType, IDesignerRenderingProtocol view)
{
    DesignerDocument document = this.document();
    DesignerRepeater repeater = new DesignerRepeater();

    repeater.initWithinDocument(document);

    int index = _graphics.indexOfObjectIdenticalTo(graphic);

    // Parsing is prepared and the parent set before setFirstRepeat, so the repeater is attached to
    // this group when it takes the graphic.
    repeater.prepareToParse('I');
    repeater.setParent(this, true);
    repeater.setFirstRepeat(graphic, repeaterType, view);

    _graphics.replaceObjectAtIndex(index, repeater);
    repeater.addDocumentsFromGroup(this);

    // Registered in _repeaters before parsing, which keeps the repeater list in step with the
    // child list.
    _repeaters.addObject(repeater);
    repeater.parse();

    repeater.updateForChanges();

    return repeater;
}

/// <summary>
/// Rebuilds the repeater's original graphic from its flattened form and puts it back in the
/// repeater's slot, returning the restored graphic.
/// </summary>
public DesignerGraphic deleteRepeater(DesignerRepeater repeater)
{
    DesignerDocument document = this.document();
    DesignerGraphic graphic = DesignerGraphic.unflattenGraphic(
        repeater.flattenedOriginalGraphic(), document);
    int index = _graphics.indexOfObjectIdenticalTo(repeater);

    // Followers are cleared and the repeater is dropped from _repeaters, then the preferred index
    // is clamped, since the removal may leave it past the end.
    repeater.removeFollowersWithinDocument(document, true);
    _repeaters.removeObject(repeater);
    assureValidPreferredRepeater();

    // The value lock level is raised while the graphic is placed and reparented and lowered
    // afterwards; followers are created only after that.
    graphic.incrementValueLockLevel(true);
    _graphics.replaceObjectAtIndex(index, graphic);
    graphic.setParent(this, true);
    graphic.incrementValueLockLevel(false);
    graphic.createFollowerWithinDocument(document, true);

    return graphic;
}

/// <summary>
/// Returns true when no child other than the graphic itself already uses the name, and false as
/// soon as another child with that name is found.
/// </summary>
public bool containedGraphic(DesignerGraphic graphic, NSString name)
{
    int i = _graphics.count();

    while (i-- > 0)
    {
        DesignerGraphic containedGraphic =
            (DesignerGraphic)_graphics.objectAtIndex(i);

        if (graphic != containedGraphic &&
            name.isEqualToString(containedGraphic.objectValue()))
        {
            return false;
        }
    }

    return true;
}

/// <summary>
/// Removes the trailing run of digits and spaces. For "Box 12" the backward searches find '2' at 5,
/// '1' at 4 and ' ' at 3; each stays contiguous with the end, so the cut falls at 3 and "Box" is
/// returned.
/// </summary>
public static NSString stripTrailingNumbersFrom(NSString name)
{
    NSRange stringRange = name.rangeOfCharacterFromSet(
        sufficesCharacterSet(), NSBackwardsSearch);
    // int.MaxValue means no strip position has been found; the same value as a search location
    // ends the loop when no further matching character exists.
    int firstStripPosition = int.MaxValue;

    // A match counts only while its index plus the total length stripped so far reaches the
    // string's end. For "Box 12a" the last match '2' ends at 6, not 7, so nothing is stripped.
    for (int stringIndex = stringRange.location, strippedLength = stringRange.length, stringLength = name.length();
         stringIndex != int.MaxValue && stringIndex + strippedLength == stringLength;
         stringRange = name.rangeOfCharacterFromSet(sufficesCharacterSet(), NSBackwardsSearch, Methods_NS.NSMakeRange(0, stringIndex)), stringIndex = stringRange.location, strippedLength += stringRange.length)
        firstStripPosition = stringIndex;

    if (firstStripPosition != int.MaxValue)
        name = name.substringToIndex(firstStripPosition);

    return name;
}

/// <summary>
/// Builds a unique name from the base name plus an increasing suffix starting at 2. With a sibling
/// named "Box", a graphic named "Box 3" becomes "Box 2" if that name is free. With no clash, "Box
/// 3" becomes plain "Box".
/// </summary>
public void enforceUniqueNameFor(DesignerGraphic graphic)
{
    NSString currentName = graphic.objectValue();
    NSString trimmedName = stripTrailingNumbersFrom(currentName);
    NSString newName = trimmedName;
    // An all-digit name strips to empty; suffixes then stand alone, so "12" is tried as "2", then
    // "3", and so on.
    bool zeroIsAllowed = newName.length() == 0;
    int suffix = 2;

    // Runs while the candidate is empty or another child already holds it, incrementing the suffix
    // on every try.
    while ((newName.length() == 0) || !containedGraphic(graphic, newName))
        if (zeroIsAllowed)
            newName = NSString.stringWithFormat("{0}", suffix++);
        else
            newName = NSString.stringWithFormat("{0} {1}", trimmedName, suffix++);

    /* we know the graphic wants a name, not a number */
    if (!newName.isEqualToString(currentName))
        graphic.setObjectValue(newName);
}

/// <summary>
/// Counts the group itself as 1 plus each child's deep count. If each leaf reports 1, a group
/// holding two leaves and a subgroup with one leaf gives 1 + 1 + 1 + (1 + 1) = 5.
/// </summary>
public override int deepGraphicsCount()
{
    int count = _graphics.count();
    int deepCount = 1;

    while (count-- > 0)
        deepCount += ((DesignerGraphic)_graphics.objectAtIndex(count))
            .deepGraphicsCount();

    return deepCount;
}

/// <summary>
/// Depth-first search through nested groups using isEqualTo; it stops at the first match.
/// </summary>
public bool foundGraphic(DesignerGraphic graphic)
{
    Vector graphicArray = graphics();
    int count = graphicArray.count();

    while (count-- > 0)
    {
        DesignerGraphic childGraphic =
            (DesignerGraphic)graphicArray.objectAtIndex(count);

        if (graphic.isEqualTo(childGraphic))
            return true;
        else if (childGraphic.isGroup() &&
                ((DesignerGroup)childGraphic).foundGraphic(graphic))
        {
            return true;
        }
    }

    return false;
}

/// <summary>
/// Inserts without notifications or undo. Non-followers with mutable names are renamed to be unique
/// among siblings, and repeaters are added to _repeaters.
/// </summary>
public void insertGraphic(DesignerGraphic graphic, int index)
{
    if (!graphic.isFollower())
    {
        if (graphic.objectValueIsMutable())
            enforceUniqueNameFor(graphic);

        if (graphic.isRepeater())
            _repeaters.addObject(graphic);
    }

    _graphics.insertObject(graphic, index);

    // The parent link is set only when this group is already attached. An unattached group's
    // children get it later through the recursive setParent override.
    if (_parent)
        graphic.setParent(this, true);
}

/// <summary>
/// Inserts at the front, then applies the given 2D bounds for the view before parsing.
/// </summary>
public void insertGraphic(DesignerGraphic graphic, IDesignerRenderingProtocol view, Definitions.DPRect bounds2D)
{
    insertGraphic(graphic, 0);
    graphic.set2DBounds_inView(bounds2D,view);
    graphic.parse();
}

/// <summary>
/// Undo target for insertGraphic: the graphic is looked up again by its fully qualified path from
/// the view's root object.
/// </summary>
public void removeGraphicAtPath(NSString path, IDesignerRenderingProtocol view, bool withUndo)
{
    DesignerGraphic graphic = view.rootObject().graphicForPath(path);
    removeGraphic(graphic, view, withUndo);
}

/*
  This method is implemented to support undo.  The path based interface was chosen
  because it seemed a bit more robust than an interface based on indices or simple
  pointers.
*/
public void insertGraphic(DesignerGraphic graphic, int index, IDesignerRenderingProtocol view, bool withUndo)
{
    // Inserts, adds the document's interest, selects the graphic and parses it. The group is then
    // fitted upward and its own parse trees are rebuilt before the refresh notifications go out.
    DesignerSelection selection = view.selectedItems();
    DesignerDocument document = this.document();
    DesignerDocumentData documentData = document.documentData();
    NSNotificationCenter notificationCenter =
        NSNotificationCenter.defaultCenter();

    insertGraphic(graphic, index);
    graphic.addInterestedDocument(_document);
    selection.select(graphic);
    graphic.parse();

    shrinkToFitUpward();

    unparse(documentData.unitsManager());
    reparse();

    notificationCenter.postNotificationName(Constants_DI.DesignerRefreshBOMDataNotification, documentData);
    notificationCenter.postNotificationName(Constants_DI.DesignerRefreshHierarchyDataNotification, documentData);

    if (withUndo)
    {
        NSUndoManager undoManager = document.undoManager();

        // Registers the path-based removal as the inverse, with withUndo set to true.
        undoManager.prepareWithInvocationTarget_Manual(
            this,
            new SEL("removeGraphicAtPath:inView:withUndo:"),
            graphic.fullyQualifiedName(),
            view,
            true);
    }
}

/// <summary>
/// Undo target for removeGraphic: rebuilds the first graphic stored in the flattened dictionary and
/// inserts it at its former index.
/// </summary>
public void insertFlattenedGraphic(NSMutableDictionary dict, int index, IDesignerRenderingProtocol view, bool withUndo)
{
    DesignerGraphic graphic = (DesignerGraphic)unflattenGraphics(dict, document()).objectAtIndex(0);

    graphic.prepareToParse('I');

    insertGraphic(graphic, index, view, withUndo);

    // Marks 2D bounds dirty both down through the children and up through the ancestors before
    // synchronising the document data.
    set2DBoundsNeedUpdating(true, true, true);

    documentData().synchronizeAllWith(this, view.rootObject(), view.isHasty());
}

public void addGraphic(DesignerGraphic graphic)
{
    insertGraphic(graphic, 0);
}

public DesignerGraphic graphicAtIndex(int index)
{
    return (DesignerGraphic) _graphics.objectAtIndex(index);
}

/// <summary>
/// Removes children from the last index to the first, so the indices still to be visited stay
/// valid.
/// </summary>
public void removeAllGraphics()
{
    uint count = (uint)_graphics.count();

    while (count-- > 0)
        removeGraphicAtIndex((int)count);
}

/// <summary>
/// Detaches the child and, for non-followers that do not appear only in cutting diagrams, drops its
/// repeater entry, empties it if it is a group and removes its follower. The child leaves _graphics
/// last and is returned.
/// </summary>
public DesignerGraphic removeGraphicAtIndex(int index)
{
    DesignerGraphic graphic =
        (DesignerGraphic)_graphics.objectAtIndex(index);

    if (graphic)
    {
        graphic.setParent(null, false);

        if (!graphic.isFollower() &&
            !graphic.appearsOnlyInCuttingDiagrams())
        {
            DesignerNode node = graphic;
            DesignerFollower follower =
                (DesignerFollower)graphic.follower();

            if (graphic.isRepeater())
            {
                _repeaters.removeObject(graphic);
                assureValidPreferredRepeater();
            }

            if (node.isGroup())
            {
                DesignerGroup group = (DesignerGroup)node;
                // Nested groups are emptied first, which recursively removes every descendant's
                // follower as well.
                group.removeAllGraphics();
            }

            if (follower)
            {
                DesignerGroup parent =
                    (DesignerGroup)follower.parent();

                // The follower is removed from its own parent group. If that group ends up empty,
                // it is removed from its parent when that parent is a DesignerGroup.
                if (parent != null)
                    parent.removeGraphic(follower);

                Vector childArray = parent != null
                    ? parent.graphics()
                    : null;

                /* if the group is empty after giving up its kids, we need to kill it */
                if (childArray == null || childArray.count() == 0)
                {
                    if (parent != null && parent.parent().isKindOfClass(typeof(DesignerGroup)))
                        ((DesignerGroup)parent.parent()).removeGraphic(parent);
                }
            }
        }

        _graphics.removeObjectAtIndex(index);
    }

    return graphic;
}

/// <summary>
/// Finds the child by identity and removes it without undo; a result equal to int.MaxValue returns
/// early.
/// </summary>
public void removeGraphic(DesignerNode graphic)
{
    uint i = (uint)_graphics.indexOfObjectIdenticalTo(graphic);

    if (i == int.MaxValue)
        return;

    removeGraphicAtIndex((int)i);
}

/// <summary>
/// Removes the graphic with undo if it is a direct child; otherwise each child group in turn is
/// asked to search its own children.
/// </summary>
public void removeGraphic(DesignerGraphic graphic, DesignerDocument document, IDesignerRenderingProtocol view, bool withUndo)
{
    uint i = (uint)_graphics.indexOfObjectIdenticalTo(graphic);

    if (i != int.MaxValue)
        removeGraphic(graphic, view, withUndo);
    else
    {
        uint count = (uint)_graphics.count();

        while (count-- > 0)
        {
            DesignerGraphic child =
                (DesignerGraphic)_graphics.objectAtIndex((int)count);

            if (child.isGroup())
                ((DesignerGroup)child).removeGraphic(graphic,
                                       document, view, withUndo);
        }
    }
}

/// <summary>
/// Does nothing for graphics that are not deleteable. The graphic is flattened before removal so
/// undo can rebuild it, and its index is recorded for reinsertion.
/// </summary>
public void removeGraphic(DesignerGraphic graphic, IDesignerRenderingProtocol view, bool withUndo)
{
    if (graphic.isDeleteable())
    {
        DesignerSelection selection = view.selectedItems();
        DesignerDocument document = this.document();
        DesignerDocumentData documentData = document.documentData();
        NSNotificationCenter notificationCenter =
            NSNotificationCenter.defaultCenter();
        NSMutableDictionary flattenedGraphics = flattenGraphics(
                                                    Vector.vectorWithObject(graphic), view);

        int index = _graphics.indexOfObjectIdenticalTo(graphic);

        // If the graphic is the document's prototype, the prototype falls back to the document
        // object before the graphic goes away.
        if (documentData.prototypeGraphic() == graphic)
            documentData.setPrototypeGraphic(documentData.documentObject());

        selection.deselect(graphic);

        view.viewManager().performanceSensitiveInvalidateGraphic(graphic);
        // Removes the graphic from the list, severs its attribute references and releases it.
        // Afterwards the group is fitted upward and reparsed.
        removeGraphicAtIndex(index);
        graphic.severInterestFromReferencedAttributes();
        graphic.release();

        shrinkToFitUpward();

        unparse(documentData.unitsManager());
        reparse();

        notificationCenter.postNotificationName(Constants_DI.DesignerRefreshBOMDataNotification, documentData);
        notificationCenter.postNotificationName(Constants_DI.DesignerRefreshHierarchyDataNotification, documentData);

        if (withUndo)
        {
            NSUndoManager undoManager = document.undoManager();

            // Registers reinsertion of the flattened copy at the same index as the inverse.
            undoManager.prepareWithInvocationTarget_Manual(this,
                                                           new SEL("insertFlattenedGraphic:atIndex:inView:withUndo:"),
                                                           flattenedGraphics, index, view, true);
        }
    }
}

/// <summary>
/// Performs a removal then an insertion at the same index, each recording its own undo step when
/// withUndo is set.
/// </summary>
public void replaceGraphicAtIndex(int index, DesignerGraphic graphic, IDesignerRenderingProtocol view, bool withUndo)
{
    removeGraphic(graphicAtIndex(index), view, withUndo);
    insertGraphic(graphic, index, view, withUndo);
}

/// <summary>
/// newIndex is the position before removal. Moving A from 0 to 3 in [A, B, C, D] lowers it to 2
/// after removal, giving [B, C, A, D]. The undo index uses the same convention, so replaying it
/// moves A back to 0.
/// </summary>
public void moveGraphic(DesignerGraphic graphic, int newIndex)
{
    DesignerDocument document = this.document();
    int oldIndex = _graphics.indexOfObjectIdenticalTo(graphic);

    if (oldIndex != newIndex)
    {
        NSUndoManager undoManager = document.undoManager();

        undoManager.prepareWithInvocationTarget(this,
                                                graphic,
                                                oldIndex > newIndex ? oldIndex + 1 : oldIndex);

        if (oldIndex < newIndex)
            newIndex--;

        _graphics.removeObjectAtIndex(oldIndex);
        _graphics.insertObject(graphic, newIndex);

        document.documentData().invalidateGraphic(graphic);
    }
}

/// <summary>
/// With recursively set, every child is reparented to this group, which in turn reparents its own
/// children.
/// </summary>
public override void setParent(DesignerNode parent, bool recursively)
{
    base.setParent(parent, recursively);

    if (recursively)
    {
        int i = _graphics.count();

        while (i-- > 0)
            ((DesignerGraphic)_graphics.objectAtIndex(i))
                .setParent(this, recursively);
    }
}

public Vector associations()
{
    return _associations;
}

/// <summary>
/// For a 3D graphic, an association is made with each 3D child already in the list as master.
/// Graphics that are not 3D get none.
/// </summary>
public void addAssociationsForGraphic(DesignerGraphic graphic)
{
    int count = _graphics.count();

    if (graphic.is3DGraphic())
        while (count-- > 0)
        {
            DesignerGraphic master =
                (DesignerGraphic)_graphics.objectAtIndex(count);

            if (master.is3DGraphic())
            {
                DesignerAssociation association =
                    (DesignerAssociation)new DesignerAssociation().
                    initWithMaster(master, graphic);

                _associations.addObject(association);

                if (_parent)
                    association.setParent(this, true);
            }
        }
}

public override bool okayToUngroup()
{
    return true;
}

public virtual Vector graphics()
{
    return _graphics;
}

/// <summary>
/// In 3D, the check uses the sum of extent maximum and origin on each axis: an origin of -10 with
/// maxX 10 sums to 0, which counts as centred. In 2D, the bounds' midpoint must be within 0.5 of
/// the view geometry's origin. Other view types always count as centred.
/// </summary>
public virtual bool isCenteredForThisView(IDesignerRenderingProtocol view)
{
    switch (view.viewingData().viewType())
    {
    case '3':
    {
        ThreeDExtent extent = _bounds3D.extent();
        ThreeDPoint origin = _bounds3D.origin();

        return Math.Abs(extent.maxX() + origin.x()) < 0.5 &&
               Math.Abs(extent.maxY() + origin.y()) < 0.5 &&
               Math.Abs(extent.maxZ() + origin.z()) < 0.5;
    }
    case '2':
    {
        Definitions.DPRect bounds2D = bounds2DInView(view);
        Definitions.DPPoint sBounds2DCenter = Methods_di.DPMakePoint(Methods_di.DPMidX(bounds2D), Methods_di.DPMidY(bounds2D));
        Definitions.DPPoint viewingGeomCenter = view.geometry().origin2D();

        return Math.Abs(viewingGeomCenter.x - sBounds2DCenter.x) < 0.5 &&
               Math.Abs(viewingGeomCenter.y - sBounds2DCenter.y) < 0.5;
    }
    default:
        return true;
    }
}

/// <summary>
/// Unlike the plain setter, the toggle calls didChange; it returns the new value.
/// </summary>
public virtual bool toggleSnapsToContainedObjects()
{
    _groupFlags.snapsToContainedObjects =
        !_groupFlags.snapsToContainedObjects;

    didChange();

    return _groupFlags.snapsToContainedObjects;
}

public virtual bool snapsToContainedObjects()
{
    return _groupFlags.snapsToContainedObjects;
}

public virtual void setSnapsToContainedObjects(bool snapsToContainedObjects)
{
    _groupFlags.snapsToContainedObjects = snapsToContainedObjects;
}

public virtual bool showsContainedObjects()
{
    return _groupFlags.showsContainedObjects;
}

public virtual void setShowsContainedObjects(bool showsContainedObjects)
{
    _groupFlags.showsContainedObjects = showsContainedObjects;
}

public override bool showAsOneObjectInBOM()
{
    return _groupFlags.showAsOneObjectInBOM;
}

public override void setShowAsOneObjectInBOM(bool showAsOneObjectInBOM)
{
    _groupFlags.showAsOneObjectInBOM = showAsOneObjectInBOM;
}

public override void addDocumentsFromGroup(DesignerGroup group)
{
    int count = _graphics.count();

    base.addDocumentsFromGroup(group);

    while (count-- > 0)
        ((DesignerGraphic)_graphics.objectAtIndex(count))
            .addDocumentsFromGroup(group);
}

public virtual void addDocumentToOtherDocuments(DesignerDocument document)
{
    NSArray docs = documents();
    int count = docs.count();

    while (count-- > 0)
    {
        DesignerDocument updateDoc = (DesignerDocument)docs.objectAtIndex(count);

        // if we don't do this, we will infinitely recurse!
        if (updateDoc != document)
            updateDoc.documentData().documentObject().
            addInterestedDocument(document);
    }
}

public override bool addInterestedDocument(DesignerDocument document)
{
    if (base.addInterestedDocument(document))
    {
        int count = _graphics.count();

        addDocumentToOtherDocuments(document);

        while (count-- > 0)
            ((DesignerGraphic)_graphics.objectAtIndex(count))
                .addInterestedDocument(document);

        return true;
    }
    else
        return false;
}

public override void removeInterestedDocument(DesignerDocument document)
{
    int count = _graphics.count();

    base.removeInterestedDocument(document);

    while (count-- > 0)
        ((DesignerGraphic)_graphics.objectAtIndex(count))
            .removeInterestedDocument(document);
}

public virtual bool containedObjectSelectability()
{
    return _groupFlags.containedObjectSelectability;
}

public virtual void setContainedObjectSelectability(bool containedObjectSelectability)
{
    _groupFlags.containedObjectSelectability = containedObjectSelectability;
}

public virtual bool showsContainedNames()
{
    return _groupFlags.showsContainedNames;
}

public virtual void setShowsContainedNames(bool showsContainedNames)
{
    _groupFlags.showsContainedNames = showsContainedNames;
}

public virtual bool showsContainedDimensions()
{
    return _groupFlags.showsContainedDimensions;
}

public virtual void setShowsContainedDimensions(bool showsContainedDimensions)
{
    _groupFlags.showsContainedDimensions = showsContainedDimensions;
}

/// <summary>
/// True only if this group shows contained dimensions and so does each group ancestor, up to the
/// first parent that is not a group.
/// </summary>
public override bool dimensionsAreAllowed()
{
    bool result = false;

    if (_groupFlags.showsContainedDimensions)
        if (_parent && _parent.isGroup())
            result = ((DesignerGroup)_parent).dimensionsAreAllowed();
        else
            result = true;

    return result;
}

/// <summary>
/// A group counted as one BOM object updates its own qualifier; otherwise each child updates its
/// own. The group's qualifier is returned in both cases.
/// </summary>
public override DesignerBOMQualifier updateQualifier()
{
    if (showAsOneObjectInBOM())
        base.updateQualifier();
    else
    {
        int count = _graphics.count();

        while (count-- > 0)
            ((DesignerGraphic)_graphics.objectAtIndex(count))
                .updateQualifier();
    }

    return qualifier();
}

public override ThreeDBlock bounds3D()
{
    return _bounds3D;
}

/// <summary>
/// Unions the 3D bounds of the given graphics into the shared scratchpad, skipping children whose
/// bounds are null. An empty list yields a copy of the group's own bounds. Callers must copy the
/// result before the next call.
/// </summary>
public virtual ThreeDBlock bounds3DForGraphics(Vector graphics)
{
    int count = graphics.count();
    bool first = true;

    if (count == 0)
        _scratchpad3DBounds.setValuesFrom(_bounds3D);
    else
        while (count-- > 0)
        {
            ThreeDBlock graphicBounds =
                ((DesignerGraphic)graphics.objectAtIndex(count)).bounds3D();

            if (graphicBounds)
            {
                if (first)
                    _scratchpad3DBounds.setValuesFrom(graphicBounds);
                else
                    _scratchpad3DBounds.unionWith(graphicBounds);

                first = false;
            }
        }

    return _scratchpad3DBounds;
}

/// <summary>
/// Every child turns about the same pivot and has its values reverse-parsed; the group
/// reverse-parses last, after all children have moved.
/// </summary>
public override void rotateAroundPoint(Definitions.DPPoint point, bool rotateDimensions, IDesignerRenderingProtocol view, char orientation, bool clockwise)
{
    int count = _graphics.count();

    base.rotateAroundPoint(point, rotateDimensions, view, orientation, clockwise);

    while (count-- > 0)
    {
        DesignerGraphic graphic =
            (DesignerGraphic)_graphics.objectAtIndex(count);

        graphic.rotateAroundPoint(point, rotateDimensions, view, orientation, clockwise);
        graphic.reverseParseGraphic();
    }

    reverseParse();
}

/// <summary>
/// Saves the current stroke setting in the flags and forces the stroke on during the drag.
/// stop2DBoundsManipulationInView restores it, so the calls must come in pairs.
/// </summary>
public override void start2DBoundsManipulationInView(IDesignerRenderingProtocol view)
{
    base.start2DBoundsManipulationInView(view);
    _groupFlags.cachedBoolean = drawsStroke();
    setDrawsStroke(true);
}

public override void stop2DBoundsManipulationInView(IDesignerRenderingProtocol view)
{
    base.stop2DBoundsManipulationInView(view);
    setDrawsStroke(_groupFlags.cachedBoolean);
}

/// <summary>
/// Downward propagation passes recursivelyUp as false so children do not push the change back up.
/// The result is true if the base call or any child reports it. A null child list counts as empty.
/// </summary>
public override bool set2DBoundsNeedUpdating(bool bounds2DNeedUpdating, bool recursivelyDown, bool recursivelyUp)
{
    bool result = base.set2DBoundsNeedUpdating(bounds2DNeedUpdating,
                                               recursivelyDown,
                                               recursivelyUp);

    if (recursivelyDown)
    {
        int count = 0;

        if (_graphics != null)
            count = _graphics.count();
        while (count-- > 0)
        {
            DesignerGraphic graphic =
                (DesignerGraphic)_graphics.objectAtIndex(count);

            if (graphic.set2DBoundsNeedUpdating(bounds2DNeedUpdating,
                                                true, false))
                result = true;
        }
    }

    return result;
}

/// <summary>
/// Returns the same list object as graphics().
/// </summary>
public override Vector components()
{
    return _graphics;
}

public virtual bool containsGraphicNamed(NSString name)
{
    return graphicForName(name) != null;
}

/// <summary>
/// Depth-first from the last child, matching only groups: a group's own name is checked before its
/// subgroups are searched.
/// </summary>
public virtual DesignerGroup groupForName(NSString name)
{
    int count = _graphics.count();

    while (count-- > 0)
    {
        DesignerGraphic graphic =
            (DesignerGraphic)_graphics.objectAtIndex(count);

        if (graphic.isGroup())
        {
            DesignerGroup group = (DesignerGroup)graphic;

            if (group.objectValue().isEqualToString(name))
                return group;
            else if ((group = group.groupForName(name)) != null)
                return group;
        }
    }

    return null;
}

/// <summary>
/// Splits the dotted path and drops a leading component equal to ShortDocNameKey, then a leading
/// component equal to this group's name. If the first component equals ShortDocNameKey and the path
/// is that key, then "Room", then "Table", called on a group named Room it gives ["Table"].
/// </summary>
public virtual NSMutableArray pathComponentsForPath(NSString path)
{
    NSArray inputComponents = path.componentsSeparatedByString(".");
    NSMutableArray components = NSMutableArray.arrayWithCapacity(
                                    inputComponents.count());
    components.addObjectsFromArray(inputComponents);

    if (((NSString)components.objectAtIndex(0)).
            isEqualToString(Constants_DI.ShortDocNameKey))
    {
        components.removeObjectAtIndex(0);
    }

    if (((NSString)components.objectAtIndex(0)).
            isEqualToString(objectValue()))
    {
        components.removeObjectAtIndex(0);
    }

    return components;
}

public virtual DesignerGraphic graphicForPath(NSString path)
{
    NSMutableArray components = pathComponentsForPath(path);

    return graphicNamedByComponents(components);
}

/// <summary>
/// The groups flag applies the selector to this group itself, and the recursive flag to every
/// child. Children are visited even after a true result, and any true result makes the whole call
/// return true.
/// </summary>
public override bool attributesPerformSelector(SEL sel, NSObject obj, Definitions.PropagatingFlags propagateTo)
{
    int count = _graphics.count();
    bool result = false;

    if (propagateTo.groups)
        result = base.attributesPerformSelector(sel, obj, propagateTo);

    if (propagateTo.recursively)
        while (count-- > 0)
        {
            DesignerGraphic graphic =
                (DesignerGraphic)_graphics.objectAtIndex(count);

            if (graphic.attributesPerformSelector(sel, obj, propagateTo))
                result = true;
        }

    return result;
}

public override void attributesPerformSelector(SEL sel, int value, Definitions.PropagatingFlags propagateTo)
{
    int count = _graphics.count();

    if (propagateTo.groups)
        base.attributesPerformSelector(sel, value, propagateTo);

    if (propagateTo.recursively)
        while (count-- > 0)
        {
            DesignerGraphic graphic =
                (DesignerGraphic)_graphics.objectAtIndex(count);

            graphic.attributesPerformSelector(sel, value, propagateTo);
        }
}

public override void evaluateContainedGraphics()
{
    int count = _graphics.count();

    while (count-- > 0)
        ((DesignerGraphic)_graphics.objectAtIndex(count)).evaluate();
}

public override void scanAndShrinkGroupsOfFollowersToFitUpward()
{
    int count = _graphics.count();

    while (count-- > 0)
        ((DesignerGraphic)_graphics.objectAtIndex(count))
            .scanAndShrinkGroupsOfFollowersToFitUpward();
}

/// <summary>
/// Sets the group's 3D bounds to the union of its children, then reverse-parses the group. The
/// result is what set3DBounds reports.
/// </summary>
public override bool shrinkGroupToFit()
{
    ThreeDBlock bounds3DForGraphics =
        this.bounds3DForGraphics(_graphics);
    bool result = set3DBounds(bounds3DForGraphics);

    reverseParseGroup();

    return result;
}

/// <summary>
/// Fits this group first, then asks the parent chain. It returns whatever the parent chain returns,
/// or this group when there is no parent or the parent returns null.
/// </summary>
public override DesignerGroup shrinkToFitUpward()
{
    DesignerGroup groupOfFollowersToShrinkToFit;

    shrinkGroupToFit();

    groupOfFollowersToShrinkToFit = null;

    if (_parent != null)
        groupOfFollowersToShrinkToFit =
            _parent.shrinkToFitUpward();
    if (!groupOfFollowersToShrinkToFit)
        groupOfFollowersToShrinkToFit = this;

    return groupOfFollowersToShrinkToFit;
}

public virtual bool propagatesFill()
{
    return _groupFlags.propagatesFill;
}

public virtual void setPropagatesFill(bool propagatesFill)
{
    _groupFlags.propagatesFill = propagatesFill;
}

/// <summary>
/// When propagation is on, each child receives the group's fill colour and child groups propagate
/// it further down.
/// </summary>
public virtual void propagateFill()
{
    if (_groupFlags.propagatesFill)
    {
        int count = _graphics.count();

        while (count-- > 0)
        {
            DesignerGraphic graphic =
                (DesignerGraphic)_graphics.objectAtIndex(count);

            graphic.setFillColor(_fillColor);

            if (graphic.isGroup())
                ((DesignerGroup)graphic).propagateFill();
        }
    }
}

/// <summary>
/// The base setter runs first, so _fillColor already holds the new colour when it is propagated.
/// </summary>
public override bool setFillColor(NSColor fillColor)
{
    bool changed = base.setFillColor(fillColor);

    propagateFill();

    return changed;
}

public virtual bool propagatesLine()
{
    return _groupFlags.propagatesLine;
}

public virtual void setPropagatesLine(bool propagatesLine)
{
    _groupFlags.propagatesLine = propagatesLine;
}

public virtual void propagateLine()
{
    if (_groupFlags.propagatesLine)
    {
        int count = _graphics.count();

        while (count-- > 0)
        {
            DesignerGraphic graphic =
                (DesignerGraphic)_graphics.objectAtIndex(count);

            graphic.setStrokeColor(_strokeColor);

            if (graphic.isGroup())
                ((DesignerGroup)graphic).propagateLine();
        }
    }
}

public override bool setStrokeColor(NSColor strokeColor)
{
    bool changed = base.setStrokeColor(strokeColor);

    propagateLine();

    return changed;
}

/// <summary>
/// Line width propagation is governed by the same propagatesLine flag as stroke colour.
/// </summary>
public virtual void propagateLineWidth()
{
    if (_groupFlags.propagatesLine)
    {
        int count = _graphics.count();

        while (count-- > 0)
        {
            DesignerGraphic graphic =
                (DesignerGraphic)_graphics.objectAtIndex(count);

            graphic.setStrokeLineWidth(_lineWidth);

            if (graphic.isGroup())
                ((DesignerGroup)graphic).propagateLineWidth();
        }
    }
}

public override void setStrokeLineWidth(double lineWidth)
{
    base.setStrokeLineWidth(lineWidth);

    propagateLineWidth();
}

public override bool isGroup()
{
    return true;
}

public override bool isBlock()
{
    return false;
}

public override bool isCylinder()
{
    return false;
}

/// <summary>
/// Showing contained objects keeps the group visible even when the base reports it hidden, as with
/// a root group set up by setupAsRootObjectOfDocument.
/// </summary>
public override bool isVisibleForView(IDesignerRenderingProtocol view)
{
    return _groupFlags.showsContainedObjects || base.isVisibleForView(view);
}

public override bool hasRelevantDrawingBoundsInView(IDesignerRenderingProtocol view)
{
    return base.hasRelevantDrawingBoundsInView(view) ||
           _graphicFlags.showsDimensions || _groupFlags.showsContainedDimensions;
}

/// <summary>
/// The group's own 2D bounds are widened by each visible child's bounds, unless contained objects
/// are hidden or the group appears only in cutting diagrams.
/// </summary>
public override Definitions.DPRect authoritative2DBoundsInView(IDesignerRenderingProtocol view)
{
    Definitions.DPRect bounds2D = base.authoritative2DBoundsInView(view);

    if (_groupFlags.showsContainedObjects &&
        !appearsOnlyInCuttingDiagrams())
    {
        int count = _graphics.count();

        while (count-- > 0)
        {
            DesignerGraphic graphic =
                (DesignerGraphic)_graphics.objectAtIndex(count);

            if (graphic.isVisibleForView(view))
                bounds2D =
                    Methods_di.DPUnionRect(bounds2D,
                                graphic.bounds2DInView(view));
        }
    }

    return bounds2D;
}

public override Definitions.DPRect authoritativeDrawing2DBoundsInView(IDesignerRenderingProtocol view)
{
    Definitions.DPRect drawing2DBounds =
        base.authoritativeDrawing2DBoundsInView(view);

    if (_groupFlags.showsContainedObjects)
    {
        int count = _graphics.count();

        while (count-- > 0)
        {
            DesignerGraphic graphic =
                (DesignerGraphic)_graphics.objectAtIndex(count);

            if (graphic.hasRelevantDrawingBoundsInView(view))
                drawing2DBounds =
                    Methods_di.DPUnionRect(drawing2DBounds,
                                graphic.drawing2DBoundsInView(view));
        }
    }

    return drawing2DBounds;
}

/// <summary>
/// Translating to the origin, rotating, then translating back rotates the group about its own 3D
/// origin: with origin (5, 0, 0), a point at (6, 0, 0) turns around (5, 0, 0), not around the world
/// origin.
/// </summary>
public override void transformForDescriptionInView(IDesigner3DRenderingProtocol view)
{
    ThreeDPoint origin3D = _bounds3D.origin();
    float[] translation = new float[3];
    float[] inverseTranslation = new float[3];

    translation[0] = (float)origin3D.x();
    translation[1] = (float)origin3D.y();
    translation[2] = (float)origin3D.z();

    inverseTranslation[0] = (float)(-origin3D.x());
    inverseTranslation[1] = (float)(-origin3D.y());
    inverseTranslation[2] = (float)(-origin3D.z());

    view.translate(translation);

    rotateForDescriptionInView(view);

    view.translate(inverseTranslation);
}

public override void describeInView(IDesigner3DRenderingProtocol view, Definitions.RenderingFlags renderWith)
{
    // Children are drawn when contained objects are shown, unless this is a cutting diagram and
    // the group counts as one BOM object.
    if (_groupFlags.showsContainedObjects)
        if (!view.isCuttingDiagram() || !showAsOneObjectInBOM())
        {
            Definitions.RenderingFlags containedFlags = renderWith;
            int count = _graphics != null ? _graphics.count() : 0;

            // Child flags inherit the group's settings: a group opacity of 0.5 and an incoming
            // alpha of 0.8 give 0.4. Names and dimensions stay on only if the group also shows
            // them for contained objects.
            containedFlags.alpha *= (float)opacity();
            containedFlags.names &= _groupFlags.showsContainedNames;
            containedFlags.dimensions &=
                _groupFlags.showsContainedDimensions;

            while (count-- > 0)
            {
                Designer3DGraphic graphic =
                    _graphics.objectAtIndex(count) as Designer3DGraphic;

                // Children that are not 3D graphics are skipped when drawing.
                if (graphic == null)
                    continue;

                view.pushObject(graphic, containedFlags);
                graphic.transformForDescriptionInView(view);
                graphic.describeInView(view, containedFlags);
                view.popObject();
            }
        }

    // The group's own appearance is drawn outside cutting diagrams, or inside them when it appears
    // only there or counts as one object. It is wrapped in push and pop so the transform does not
    // leak.
    if (!view.isCuttingDiagram() ||
        appearsOnlyInCuttingDiagrams() ||
        showAsOneObjectInBOM()
       )
    {
        view.pushTransform();
        base.transformForDescriptionInView(view);
        base.describeInView(view, renderWith);
        view.popTransform();
    }
}

/// <summary>
/// Flattens each graphic in list order into a dictionary and collects the dictionaries in an array.
/// </summary>
public static NSMutableArray persistentArrayForGraphics(Vector graphics)
{
    NSMutableArray persistentArray = NSMutableArray.array();
    int i;
    int count = graphics.count();

    for (i = 0; i < count; i++)
    {
        DesignerGraphic graphic =
            (DesignerGraphic)graphics.objectAtIndex(i);
        NSMutableDictionary flatGraphic =
            DesignerGraphic.flattenGraphic(graphic);

        persistentArray.addObject(flatGraphic);
    }

    return persistentArray;
}

/// <summary>
/// The view decides the order of the graphics. With no view, or no graphics after ordering, the
/// dictionary comes back without the graphics list key.
/// </summary>
public static NSMutableDictionary flattenGraphics(Vector graphics, IDesignerRenderingProtocol view)
{
    Vector list =
        view != null ? view.orderGraphics(graphics) : null;
    NSMutableDictionary flatGraphics =
        NSMutableDictionary.dictionary();

    if (list != null && list.count() > 0)
    {
        NSArray persistentArray =
            persistentArrayForGraphics(list);

        flatGraphics.setObject(persistentArray, Constants_DI.
                               DesignerGraphicsListKey);
    }

    return flatGraphics;
}

/// <summary>
/// A missing list key yields an empty vector; otherwise one graphic is rebuilt for each stored
/// entry, in stored order.
/// </summary>
public static Vector unflattenGraphics(NSMutableDictionary dict, DesignerDocument document)
{
    NSArray persistentArray = (NSArray)dict.
                              objectForKey(Constants_DI.DesignerGraphicsListKey);
    uint i;
    uint count = 0;
    Vector graphics;

    if (persistentArray != null)
        count = (uint)persistentArray.count();

    graphics = Vector.vectorWithCapacity((int)count);
    for (i = 0; i < count; i++)
    {
        DesignerGraphic graphic =
            DesignerGraphic.unflattenGraphic(
                (NSMutableDictionary)persistentArray.
                objectAtIndex((int)i), document);

        graphics.addObject(graphic);
    }

    return graphics;
}

/// <summary>
/// Appends each rebuilt graphic at the end, keeping the stored order; entries that rebuild to null
/// are skipped.
/// </summary>
public virtual void initGraphicsFromDictionary(NSDictionary dict, DesignerDocument document)
{
    NSArray persistentArray = (NSArray)dict.
                              objectForKey(Constants_DI.DesignerGraphicsListKey);

    if (persistentArray != null)
    {
        int i;
        int count = persistentArray.count();

        for (i = 0; i < count; i++)
        {
            DesignerGraphic newGraphic =
                DesignerGraphic.unflattenGraphic(
                    (NSMutableDictionary)persistentArray.objectAtIndex(i),
                    document);

            if (newGraphic != null)
                insertGraphic(newGraphic, _graphics.count());
        }
    }
}

/// <summary>
/// Stores the flattened children plus each group flag as the strings "YES" or "NO";
/// initFromPropertyListRepresentation reads the same keys back.
/// </summary>
public override NSMutableDictionary propertyListRepresentation()
{
    NSMutableDictionary dict = base.propertyListRepresentation();

    dict.setObject(persistentArrayForGraphics(_graphics),
                   Constants_DI.DesignerGraphicsListKey);

    dict.setObject(_groupFlags.showAsOneObjectInBOM
                   ? NSString.ns("YES")
                   : NSString.ns("NO"),
                   Constants_DI.DesignerShowAsOneObjectInBOMKey);

    dict.setObject(_groupFlags.propagatesFill ?
                   NSString.ns("YES") : NSString.ns("NO"),
                   Constants_DI.DesignerPropagatesFillKey);

    dict.setObject(_groupFlags.propagatesLine ?
                   NSString.ns("YES") : NSString.ns("NO"),
                   Constants_DI.DesignerPropagatesLineKey);

    dict.setObject(_groupFlags.showsContainedNames ?
                   NSString.ns("YES") : NSString.ns("NO"),
                   Constants_DI.DesignerShowsContainedNamesKey);

    dict.setObject(_groupFlags.showsContainedObjects ?
                   NSString.ns("YES") : NSString.ns("NO"),
                   Constants_DI.DesignerShowsContainedObjectsKey);

    dict.setObject(_groupFlags.snapsToContainedObjects ?
                   NSString.ns("YES") : NSString.ns("NO"),
                   Constants_DI.DesignerSnapsToContainedObjectsKey);

    dict.setObject(_groupFlags.showsContainedDimensions ?
                   NSString.ns("YES") : NSString.ns("NO"),
                   Constants_DI.DesignerShowsContainedDimensionsKey);

    dict.setObject(_groupFlags.containedObjectSelectability ?
                   NSString.ns("YES") : NSString.ns("NO"),
                   Constants_DI.DesignerContainedObjectSelectabilityKey);

    dict.setObject(appearsOnlyInCuttingDiagrams() ?
                   NSString.ns("YES") : NSString.ns("NO"),
                   Constants_DI.DesignerAppearsOnlyInCuttingDiagramsKey);

    return dict;
}

public override NSObject initFromPropertyListRepresentation(NSMutableDictionary dict, DesignerDocument document)
{
    NSObject object1;

    base.initFromPropertyListRepresentation(dict, document);

    // Each flag is applied only when its key is present, and only the exact string "YES" turns it
    // on.
    if ((object1 = dict.objectForKey(Constants_DI.
                                     DesignerAppearsOnlyInCuttingDiagramsKey))
        != null)
        setAppearsOnlyInCuttingDiagrams(((NSString)object1).
                                        isEqualToString("YES"));

    if ((object1 = dict.objectForKey(Constants_DI.
                                     DesignerContainedObjectSelectabilityKey))
        != null)
        setContainedObjectSelectability(((NSString)object1).
                                        isEqualToString("YES"));

    if ((object1 = dict.objectForKey(Constants_DI.
                                     DesignerShowsContainedDimensionsKey))
        != null)
        setShowsContainedDimensions(((NSString)object1).
                                    isEqualToString("YES"));

    if ((object1 = dict.objectForKey(Constants_DI.
                                     DesignerSnapsToContainedObjectsKey))
        != null)
        setSnapsToContainedObjects(((NSString)object1).
                                   isEqualToString("YES"));

    if ((object1 = dict.objectForKey(Constants_DI.
                                     DesignerShowsContainedObjectsKey))
        != null)
        setShowsContainedObjects(((NSString)object1).
                                 isEqualToString("YES"));

    if ((object1 = dict.objectForKey(Constants_DI.
                                     DesignerShowAsOneObjectInBOMKey))
        != null)
        setShowAsOneObjectInBOM(((NSString)object1).
                                isEqualToString("YES"));

    if ((object1 = dict.objectForKey(Constants_DI.
                                     DesignerShowsContainedNamesKey))
        != null)
        setShowsContainedNames(((NSString)object1).
                               isEqualToString("YES"));

    // Propagates fill is read here. When the key is missing it keeps the value set in
    // initWithinDocument.
    if ((object1 = dict.objectForKey(Constants_DI.
                                     DesignerPropagatesFillKey))
        != null)
        setPropagatesFill(((NSString)object1).
                          isEqualToString("YES"));

    if ((object1 = dict.objectForKey(Constants_DI.
                                     DesignerPropagatesLineKey))
        != null)
        setPropagatesLine(((NSString)object1).
                          isEqualToString("YES"));

    // Children are loaded after the flags, so the follower handling below sees both the flags and
    // the children.
    initGraphicsFromDictionary(dict, document);

    if (!isFollower() && !appearsOnlyInCuttingDiagrams())
    {
        bool singleViewObject = _groupFlags.showAsOneObjectInBOM;

        // A top-level group counted as one object is linked both ways with the document's cutting
        // list, after its stored followers are removed.
        if (_parent != null && _parent.isDocument())
        {
            if (singleViewObject)
            {
                DesignerGroup cuttingList =
                    document.documentData().cuttingList();

                removeFollowersWithinDocument(document, true);
                setFollower(cuttingList);
                cuttingList.setGraphic(this);
            }
        }
        else if (_follower)
        {
            // An existing follower is kept only for a one-object group. Otherwise it is removed
            // non-recursively, which gives the children followers instead.
            if (!singleViewObject)
                removeFollowerWithinDocument(document, false);
        }
        else
        {
            object1 = dict.objectForKey(Constants_DI.
                                        DesignerFollowerKey);
            // A new follower is made when the group counts as one object or the dictionary carries
            // follower data, and that data then initialises it.
            if (singleViewObject || object1 != null)
            {
                createFollowerWithinDocument(document, false);

                if (object1 != null && follower() != null)
                    _follower.initFromPropertyListRepresentation(
                        (NSMutableDictionary)object1, document);
            }
        }
    }

    return this;
}

/// <summary>
/// Smart objects keep the full representation. Others start from the follower representation and
/// add simplified children, name, flags, colours and line width.
/// </summary>
public override NSMutableDictionary simplifiedPropertyListRepresentation()
{
    if (isSmartObject())
        return propertyListRepresentation();

    NSMutableDictionary dict = propertyListRepresentationForFollower();
    NSMutableArray graphicArray = NSMutableArray.array();
    int i;
    int count = _graphics.count();
    NSMutableDictionary graphicDict;

    for (i = 0; i < count; i++)
    {
        graphicDict = ((DesignerGraphic)_graphics.objectAtIndex(i))
                      .simplifiedPropertyListRepresentation();

        // Children with no simplified form are left out, and the list key is omitted when none
        // remain.
        if (graphicDict != null)
            graphicArray.addObject(graphicDict);
    }

    if (graphicArray.count() != 0)
        dict.setObject(graphicArray, Constants_DI.
                       DesignerGraphicsListKey);

    dict.setObject(objectValue(), Constants_DI.
                   DesignerGraphicNameKey);

    dict.setObject(appearsOnlyInCuttingDiagrams() ?
                   NSString.ns("YES") : NSString.ns("NO"),
                   Constants_DI.DesignerAppearsOnlyInCuttingDiagramsKey);

    dict.setObject(showsContainedDimensions() ?
                   NSString.ns("YES") : NSString.ns("NO"),
                   Constants_DI.DesignerShowsContainedDimensionsKey);

    dict.setObject(snapsToContainedObjects() ?
                   NSString.ns("YES") : NSString.ns("NO"),
                   Constants_DI.DesignerSnapsToContainedObjectsKey);

    dict.setObject(showAsOneObjectInBOM() ?
                   NSString.ns("YES") : NSString.ns("NO"),
                   Constants_DI.DesignerShowAsOneObjectInBOMKey);

    dict.setObject(isSelectable() ?
                   NSString.ns("YES") : NSString.ns("NO"),
                   Constants_DI.DesignerSelectabilityKey);

    dict.setObject(isVisible() ?
                   NSString.ns("YES") : NSString.ns("NO"),
                   Constants_DI.DesignerVisibilityKey);

    dict.setObject(showsName() ?
                   NSString.ns("YES") : NSString.ns("NO"),
                   Constants_DI.DesignerShowsNameKey);

    dict.setObject(drawsStroke() ?
                   NSString.ns("YES") : NSString.ns("NO"),
                   Constants_DI.DesignerStrokeKey);

    dict.setObject(drawsFill() ?
                   NSString.ns("YES") : NSString.ns("NO"),
                   Constants_DI.DesignerFillKey);

    // The width is written with two decimals, so 1.5 is stored as "1.50".
    dict.setObject(NSString.stringWithFormat("{0:f2}", strokeLineWidth()),
                   Constants_DI.DesignerStrokeLineWidthKey);

    if (fillColor() != null)
        dict.setObject(DesignerColor.propertyListRepresentation(
                           fillColor()), Constants_DI.DesignerFillColorKey);
    if (strokeColor() != null)
        dict.setObject(DesignerColor.propertyListRepresentation(
                           strokeColor()), Constants_DI.DesignerStrokeColorKey);

    return dict;
}

/// <summary>
/// Each stored entry is matched to a child by its saved name. Entries whose name matches no child
/// are ignored.
/// </summary>
public override void processPathsFromDictionary(NSDictionary dict, DesignerDocument document)
{
    NSArray persistentArray = (NSArray)dict.
                              objectForKey(Constants_DI.DesignerGraphicsListKey);
    int i;
    int count = persistentArray != null ? persistentArray.count() : 0;

    for (i = 0; i < count; i++)
    {
        NSDictionary subDict =
            (NSDictionary)persistentArray.objectAtIndex(i);
        NSString graphicName = (NSString)subDict.
                               objectForKey(Constants_DI.DesignerGraphicNameKey);
        DesignerGraphic graphic = graphicForName(graphicName);

        if (graphic != null)
            graphic.processPathsFromDictionary(subDict, document);
    }
}

/// <summary>
/// Base children come first in the count, followed by the graphics.
/// </summary>
public override int numberOfChildrenInView(IDesignerRenderingProtocol view)
{
    return _graphics.count() + base.numberOfChildrenInView(view);
}

/// <summary>
/// With 2 base children and 3 graphics, indices 0 and 1 go to the base, and index 3 maps to
/// graphics index 1.
/// </summary>
public override NSObject childAtIndex(int index, IDesignerRenderingProtocol view)
{
    int super_count = base.numberOfChildrenInView(view);

    if (index < super_count)
        return base.childAtIndex(index, view);
    else
        return _graphics.objectAtIndex(index - super_count);
}
}
}
