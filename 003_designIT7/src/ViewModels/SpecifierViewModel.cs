/*
 * Edits the specifier contact details of a calsavikCS_Job. The constructor copies each detail from
 * the job into a bindable property. Each property setter notifies through SetProperty and then
 * writes the value straight back to the job, so edits reach the job at once with no separate save
 * step. Because the constructor goes through the same setters, loading also writes every value
 * back to the job.
 */
using solsaFen;
using solsaFen.Members;
using Windows.Media.Protection.PlayReady;

namespace designIT7.ViewModels
{
    public class SpecifierViewModel : BaseViewModel
    {
        /// <summary>
        /// The job every setter writes into. It must be assigned before the first property is set,
        /// since each setter uses it.
        /// </summary>
        private calsavikCS_Job mDesignITProject;
        private bool mIsSettings;
        public SpecifierViewModel(calsavikCS_Job inProject, bool IsSettings)
        {
            mIsSettings = IsSettings;
            mDesignITProject = inProject;

            SpecifierName = inProject.SpecifierName;
            SpecifierBusiness = inProject.SpecifierBusiness;
            SpecifierEmail = inProject.SpecifierEmail;
            SpecifierPhone = inProject.SpecifierPhone;
            SpecifierAddress1 = inProject.SpecifierAddress1;
            SpecifierAddress2 = inProject.SpecifierAddress2;
            SpecifierCity = inProject.SpecifierCity;
            SpecifierPostCode = inProject.SpecifierPostCode;
            SpecifierMobile = inProject.SpecifierMobile;
        }

        //==============================================================

        private string mSpecifierName;
        /// <summary>
        /// Every property follows this pattern. The job is written even when SetProperty finds the
        /// value unchanged, because the assignment does not depend on SetProperty's result.
        /// </summary>
        public string SpecifierName
        {
            get => mSpecifierName;
            set
            {
                SetProperty(ref mSpecifierName, value);
                mDesignITProject.SpecifierName = value;
            }
        }


        private string mSpecifierBusiness;
        public string SpecifierBusiness
        {
            get => mSpecifierBusiness;
            set
            {
                SetProperty(ref mSpecifierBusiness, value);
                mDesignITProject.SpecifierBusiness = value;
            }
        }

        /// <summary>
        /// Unlike the other backing fields this one is public. Writing it directly changes what the
        /// getter returns without notifying or updating the job.
        /// </summary>
        public string mSpecifierEmail;
        public string SpecifierEmail
        {
            get => mSpecifierEmail;

            set
            {
                SetProperty(ref mSpecifierEmail, value);
                mDesignITProject.SpecifierEmail = value;
            }
        }

        private string mSpecifierAddress1;
        public string SpecifierAddress1
        {
            get => mSpecifierAddress1;
            set
            {
                SetProperty(ref mSpecifierAddress1, value);
                mDesignITProject.SpecifierAddress1 = value;
            }
        }

        private string mSpecifierAddress2;
        public string SpecifierAddress2
        {
            get => mSpecifierAddress2;

            set
            {
                SetProperty(ref mSpecifierAddress2, value);
                mDesignITProject.SpecifierAddress2 = value;
            }

        }

        private string mSpecifierPhone;
        public string SpecifierPhone
        {
            get => mSpecifierPhone;

            set
            {
                SetProperty(ref mSpecifierPhone, value);
                mDesignITProject.SpecifierPhone = value;
            }
        }
        
        private string mSpecifierMobile;
        public string SpecifierMobile
        {
            get => mSpecifierMobile;

            set
            {
                SetProperty(ref mSpecifierMobile, value);
                mDesignITProject.SpecifierMobile = value;
            }

        }

        private string mSpecifierCity;
        public string SpecifierCity
        {
            get => mSpecifierCity;

            set
            {
                SetProperty(ref mSpecifierCity, value);
                mDesignITProject.SpecifierCity = value;
            }
        }

        private string mSpecifierPostCode;
        public string SpecifierPostCode
        {
            get => mSpecifierPostCode;

            set
            {
                SetProperty(ref mSpecifierPostCode, value);
                mDesignITProject.SpecifierPostCode = value;
            }
        }
    }
}
