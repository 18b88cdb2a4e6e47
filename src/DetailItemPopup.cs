/*
 * Shows a shop item's description and icon from the assigned MainMenuShopFrame, refreshing
 * whenever ShopFrame is set; the second button sends OnBuyButton to that frame when the close
 * finishes.
 */
using UnityEngine;

public class DetailItemPopup : AliceBasePopup
{
    [SerializeField] private ShopIconView shopIcon;
    [SerializeField] private UILabel nameLabel;
    public MainMenuShopFrame ShopFrame
    {
        get { return shopFrame; }
        set
        {
            shopFrame = value;
            UpdateView();
        }
    }

    public override void OnTwoButton()
    {
        OnTwoCloseFinish = () => ShopFrame.SendMessage("OnBuyButton");
        base.OnTwoButton();
    }

    private MainMenuShopFrame shopFrame;

    private void UpdateView()
    {
        nameLabel.text = ShopFrame.Shop.storeData.description;
        shopIcon.Shop = ShopFrame.Shop;
    }
}
