using System.Data;

namespace App.Data
{
    partial class DataBootstrap
    {
        private void pw()
        {
            this.dataSet = new DataSet("dataSet");
            this.firstTable = this.dataSet.Tables.Add("firstTable");
        }

        private void px()
        {
            this.secondTable = this.dataSet.Tables.Add("secondTable");
        }

        private void py()
        {
            this.thirdTable = this.dataSet.Tables.Add("thirdTable");
        }

        private void pz()
        {
            this.fourthTable = this.dataSet.Tables.Add("fourthTable");
        }

        private void qa()
        {
            this.fifthTable = this.dataSet.Tables.Add("fifthTable");
        }
    }
}
