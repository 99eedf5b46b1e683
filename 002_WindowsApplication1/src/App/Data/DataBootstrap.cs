using System;
using System.Windows.Forms;
using System.Data;
using System.Web;
using System.Web.Security;
using Ionic.Zip;
using System.Data.SqlClient;

namespace App.Data
{
    partial class DataBootstrap
    {
        private DataSet dataSet;
        private DataTable firstTable;
        private DataTable secondTable;
        private DataTable thirdTable;
        private DataTable fourthTable;
        private DataTable fifthTable;

        /// <summary>
        /// Construction runs the five table-creation calls in a fixed sequence, first through
        /// fifth, with nothing else done between them.
        /// </summary>
        public DataBootstrap()
        {
            this.CreateFirstTable();
            this.CreateSecondTable();
            this.CreateThirdTable();
            this.CreateFourthTable();
            this.CreateFifthTable();
        }
    }

    /// <summary>
    /// A custom attribute whose constructor takes one string but stores nothing from it, so
    /// applying the attribute marks only that it is present.
    /// </summary>
    class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }

}
