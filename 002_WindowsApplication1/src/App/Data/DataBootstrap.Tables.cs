using System.Data;

namespace App.Data
{
    partial class DataBootstrap
    {
        /// <summary>
        /// Must run before the other Create methods, because it builds the data set they add their
        /// tables to. Calling it again replaces that data set.
        /// </summary>
        private void CreateFirstTable()
        {
            this.dataSet = new DataSet("dataSet");
            this.firstTable = this.dataSet.Tables.Add("firstTable");
        }

        private void CreateSecondTable()
        {
            this.secondTable = this.dataSet.Tables.Add("secondTable");
        }

        private void CreateThirdTable()
        {
            this.thirdTable = this.dataSet.Tables.Add("thirdTable");
        }

        private void CreateFourthTable()
        {
            this.fourthTable = this.dataSet.Tables.Add("fourthTable");
        }

        private void CreateFifthTable()
        {
            this.fifthTable = this.dataSet.Tables.Add("fifthTable");
        }
    }
}
