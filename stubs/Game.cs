// Stand-in for the game's Humanoid and Player, which can't be had here: a hand holds an item's name.
public class Humanoid
{
    public string m_rightItem, m_leftItem;
    private string m_hiddenRightItem, m_hiddenLeftItem;

    public string GetRightItem() => m_rightItem;

    public string GetLeftItem() => m_leftItem;

    public void HideHandItems()
    {
        if (m_rightItem == null && m_leftItem == null)
            return;
        (m_hiddenRightItem, m_hiddenLeftItem, m_rightItem, m_leftItem) = (m_rightItem, m_leftItem, null, null);
    }

    public void ShowHandItems(bool onlyRightHand, bool animation)
    {
        m_rightItem = m_hiddenRightItem;
        if (!onlyRightHand)
            m_leftItem = m_hiddenLeftItem;
    }
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    public bool m_swimming, m_dead;

    public bool IsSwimming() => m_swimming;

    public bool IsDead() => m_dead;

    // As the game does: the hands are holstered on each frame the player swims.
    private void Update()
    {
        if (IsSwimming())
            HideHandItems();
    }
}
