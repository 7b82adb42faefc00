/*
 * Holds the dead-load UDLs of a beam for editing and merges each new load into them. SetDeadLoads
 * copies the loads and the total beam length from the screen view model. AddDeadLoad then repaints
 * every load, old and new, onto an array with one cell per unit along the beam and reads it back
 * as runs of equal value, so the newest load lies on top where loads overlap. GetDeadLoads returns
 * the edited list as a new List.
 */
using solsaFen;
using solsaFen.calsavikLoads;
using designIT7.Helpers;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;

namespace designIT7.ViewModels
{
    public class DeadLoadViewModel : BaseViewModel
    {
        public ObservableRangeCollection<calsavikDeadLoadUDL> DeadLoadItems { get; set; }
        public ObservableRangeCollection<string> DeadLoadDropDownItems { get; set; }

        public decimal BeamLength;

        public DeadLoadViewModel(calsavikEnumSystem whichsystem)
        {
            DeadLoadItems = new ObservableRangeCollection<calsavikDeadLoadUDL>();
            if (whichsystem == calsavikEnumSystem.SYSTEM_JOIST)
            {
                // Joist systems offer 50 and 100 as quick values, and every other system offers 40
                // and 100; RebuildDeadLoadList can replace these later.
                DeadLoadDropDownItems = new ObservableRangeCollection<string>() { "50", "100" };
            }
            else
            {
                DeadLoadDropDownItems = new ObservableRangeCollection<string>() { "40", "100" };
            }
        }



        public void SetDeadLoads(ScreenViewModel screenviewmodel)
        {
            BeamLength = screenviewmodel.SpanSuppColl.TotalLengthSpansAndSupports;
            List<calsavikDeadLoadUDL> AllDead = new List<calsavikDeadLoadUDL>();
            foreach (calsavikDeadLoadUDL deadload in screenviewmodel.AllLoads.DeadLoadUDLColl)
            {
                // Each load is wrapped in a new calsavikDeadLoadUDL built from the original rather
                // than added by reference.
                AllDead.Add(new calsavikDeadLoadUDL(deadload));
            }
            DeadLoadItems.ReplaceRange(AllDead);
        }

        public void RebuildDeadLoadList(List<string> orc)
        {
            var neworc = new ObservableRangeCollection<string>();
            foreach (string item in orc)
            {
                neworc.Add(item);
            }
            DeadLoadDropDownItems.ReplaceRange(neworc);
        }

        public List<calsavikDeadLoadUDL> GetDeadLoads()
        {
            var deadlist = new List<calsavikDeadLoadUDL>(DeadLoadItems);
            return deadlist;
        }

        private string mStartDeadLoad;
        public string StartDeadLoad
        {
            get { return mStartDeadLoad; }
            set
            {
                SetProperty(ref mStartDeadLoad, value, "StartDeadLoad");
            }
        }

        private string mEndDeadLoad;
        public string EndDeadLoad
        {
            get { return mEndDeadLoad; }
            set
            {
                SetProperty(ref mEndDeadLoad, value, "EndDeadLoad");
            }
        }

        public void AddDeadLoad(string deadload)
        {
            List<decimal> xStart = new List<decimal>();
            List<decimal> xEnd = new List<decimal>();
            List<double> xValue = new List<double>();

            foreach (calsavikDeadLoadUDL udl in DeadLoadItems)
            {
                xStart.Add(udl.StartPosition);
                xEnd.Add(udl.RightPosition);
                xValue.Add(udl.Value);
            }
            // Start and end are read as whole numbers and the value as a double; any text that
            // fails to parse counts as 0.
            int xInt;
            int.TryParse(StartDeadLoad, out xInt);
            decimal xStartRes = xInt;
            int.TryParse(EndDeadLoad, out xInt);
            decimal xEndRes = xInt;
            double xDouble;
            double.TryParse(deadload, out xDouble);
            double xValRes = xDouble;
            xStart.Add(xStartRes);
            xEnd.Add(xEndRes);
            xValue.Add(xValRes);

            //Draw pattern on span
            double[] udlLoc = new double[(int)this.BeamLength + 1];
            for (int i = 0; i < xStart.Count(); i++)
            {
                for (int j = Math.Max((int)xStart[i] + 1, 1); j <= xEnd[i] && j < udlLoc.Length; j++)
                {
                    udlLoc[j] = xValue[i];
                }
            }
            //Determine where pairs exist and tabulate for each pair
            var x1 = 0d;
            var x2 = 1;
            var x3 = 0;
            List<decimal> xNew_d1 = new List<decimal>();
            List<decimal> xNew_d2 = new List<decimal>();
            List<double> xNew_val = new List<double>();
            foreach (double x in udlLoc)
            {
                var y = (int)x;
                //Find where the colour changes and the load exists
                if (y != x1 & x1 > 0)
                {
                    xNew_d1.Add(x2 - 1);
                    xNew_d2.Add(x3 - 1);
                    xNew_val.Add(x1);
                    x2 = x3;
                }
                else if (y != x1)
                {
                    x2 = x3;
                }
                x1 = y;
                x3++;


            }
            //Allow for the last section of UDL loads
            xNew_d1.Add(x2 - 1);
            xNew_d2.Add(this.BeamLength);
            xNew_val.Add(x1);

            List<calsavikDeadLoadUDL> xudlNew = new List<calsavikDeadLoadUDL>();
            for (int k = 0; k < Enumerable.Count(xNew_d1); k++)
            {
                // calsavikCS_Position receives the start and the run length, d2 minus d1.
                xudlNew.Add(new calsavikDeadLoadUDL(new calsavikCS_Position(xNew_d1[k], (xNew_d2[k] - xNew_d1[k])), xNew_val[k]));
            }

            DeadLoadItems.Clear();
            DeadLoadItems.AddRange(xudlNew, NotifyCollectionChangedAction.Add);
            // The input boxes are cleared once the list has been rebuilt.
            this.StartDeadLoad = "";
            this.EndDeadLoad = "";

        }

        public Command<calsavikDeadLoadUDL> RemoveDeadLoadCommand
        {
            get
            {
                // A new command is returned on each read. It removes the given load without
                // merging the runs on either side.
                return new Microsoft.Maui.Controls.Command<calsavikDeadLoadUDL>((pl) =>
                {
                    DeadLoadItems.Remove(pl);
                });
            }
        }
    }
}
