/*
 * Shows one shop item's icon from a ShopList.Shop: the freepass or curtain-call icon by its flags,
 * otherwise the feather icon, and the feather count is written either way.
 */
using UnityEngine;
using Obnedor;

/// <summary>
/// 商品アイコン（フリーパス・カーテンコール・羽）
/// </summary>
public class ShopIconView : MonoBehaviour
{
    [SerializeField]
    private GameObject freepassIcon;
    [SerializeField]
    private GameObject curtaincallIcon;
    [SerializeField]
    private GameObject featherIcon;
    [SerializeField]
    private UILabel featherNumLabel;

    public ShopList.Shop Shop
    {
        set
        {
            freepassIcon.SetActive(value.freepass);
            curtaincallIcon.SetActive(value.curtaincall);
            // If both flags are true, both icons show; if both are false, only the feather shows.
            featherIcon.SetActive(!value.freepass && !value.curtaincall);
            featherNumLabel.text = value.featherNum.ToString();
        }
    }
}
