/*
 * Withdraw order list: on each enable, it fills up to 30 rows from orderDetails and sizes the
 * scroll content to fit them.
 */
using System.Collections.Generic;
using UnityEngine;

public class OrderDetail : BasePanel
{
    public RectTransform contentTransform;
    public GameObject[] orderDetailItems;

    private void OnEnable()
    {
        RefreshUI();
    }

    private void RefreshUI()
    {
        // Each shown order adds 250 to height, never below 1850. For example, 3 orders give 750,
        // which is raised to 1850, and 10 orders give 2500.
        int minHeight = 1850;
        int height = 0;
        List<OrderDetailConfig> orders = MonoSingleton<DataMgr>.Instance.orderDetails;

        if (orders != null && orders.Count > 0)
        {
            // At most 30 orders are shown, one row each.
            for (int i = 0; i < 30; ++i)
            {
                if (i < orders.Count)
                {
                    orderDetailItems[i].SetActive(true);
                    orderDetailItems[i].GetComponent<OrderDetailItem>().RefreshUI(orders[i]);
                    height = height + 250;
                }
            }
        }
        else
        {
            height = 0;
        }

        if (height < minHeight)
        {
            height = minHeight;
        }

        contentTransform.sizeDelta = new Vector2(1300, height);
    }

    public void OnClose()
    {
        MonoSingleton<SoundMgr>.Instance.PlayAudio("PopupClose");
        MonoSingleton<UIMgr>.Instance.PopPanel();
    }
}
