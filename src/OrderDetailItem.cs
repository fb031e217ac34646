/*
 * Fills one withdraw-order row: a pay-type label, the request time, the amount, and a status that
 * decides whether the payment time is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class OrderDetailItem : MonoBehaviour
{
    public Text name;
    public Text sendTime;
    public Text paymentTime;
    public Text cashVal;
    public Text status;

    void Start()
    {
    }

    public void RefreshUI(OrderDetailConfig data)
    {
        // pay_type 1 gets its own label; any other value shares a generic one.
        if (data.pay_type == 1)
        {
            name.text = "<b>微信提现</b>";
        }
        else
        {
            name.text = "<b>其他</b>";
        }

        sendTime.text = "申请时间:" + Utils.ConvertLongToDateTime(data.time).ToString("yyyy-MM-dd HH:mm:ss");
        // The amount shows two decimals, e.g. 5 shows as "5.00元".
        cashVal.text = data.amount.ToString("F2") + "元";

        // Statuses 1 to 3 read as pending and 12 as failed, and both hide the payment time; only
        // 11 shows it. Any other status leaves the previous text and visibility.
        if (data.status == 1 || data.status == 2 || data.status == 3)
        {
            status.text = "<b>申请中</b>";
            paymentTime.gameObject.SetActive(false);
        }
        else if (data.status == 11)
        {
            status.text = "<b><color=green>提现成功</color></b>";
            paymentTime.gameObject.SetActive(true);
            paymentTime.text = "到账时间:" + Utils.ConvertLongToDateTime(data.payment_time).ToString("yyyy-MM-dd HH:mm:ss");
        }
        else if (data.status == 12)
        {
            status.text = "<b><color=red>提现失败</color></b>";
            paymentTime.gameObject.SetActive(false);
        }
    }
}
