/*
 * Holds a year, month and day starting at today's date. UI calls step each part and the result is
 * redisplayed as Japanese year-month-day text. On submit it is passed to gm.save_yotei and this
 * GameObject is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class yoteictrl : MonoBehaviour
{
    public gamemain gm;
    public int year;
    public int month;
    public int day;
    public Text datetext;
    // Start is called before the first frame update
    void Start()
    {
        datetext.text=DateTime.Now.ToString("yyyy年MM月dd日");
        year = System.DateTime.Now.Year;
        month = System.DateTime.Now.Month;
        day = System.DateTime.Now.Day;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Pads month and day to two digits, so month 3 and day 7 give 03月07日, matching the Start
    /// format.
    /// </summary>
    public void datehyoji()
    {
        string yearstr;
        string monthstr;
        string daystr;
        yearstr = year.ToString();
        monthstr = month.ToString();
        if (month<10)
        {
            monthstr = "0" + monthstr;
        }
        daystr = day.ToString();
        if (day < 10)
        {
            daystr = "0" + daystr ;
        }
        datetext.text = yearstr + "年" + monthstr + "月" + daystr + "日";
    }

    public void yearchange(int i)
    {
        year = year + i;
        // Clamps the day to the new month length, so day 29 of February in a leap year becomes 28
        // when the year moves to a non-leap year.
        day = Math.Min(day, DateTime.DaysInMonth(year, month));
        datehyoji();
    }

    public void monthchange(int i)
    {
        month = month + i;
        // Wrapping leaves the year unchanged: month 12 plus 1 gives month 1 of the same year.
        if(month<=0)
        {
            month = 12;
        }
        if(month>12)
        {
            month = 1;
        }
        day = Math.Min(day, DateTime.DaysInMonth(year, month));
        datehyoji();
    }

    /// <summary>
    /// Wraps within the current month's length; monthchange and yearchange bring the day down to
    /// the new month's length.
    /// </summary>
    public void daychange(int i)
    {
        day = day + i;
        if (day > DateTime.DaysInMonth(year,month))
        {
            day = 1;
        }
        if(day<=0)
        {
            day = DateTime.DaysInMonth(year, month);
        }
        datehyoji();
    }

    public void submit()
    {
        // Saves the date with a fixed content text, then deactivates this object.
        gm.save_yotei(year, month, day, "内容なのじゃ");
        this.gameObject.SetActive(false);
    }
}
