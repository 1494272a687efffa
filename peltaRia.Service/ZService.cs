/*
 * Computes a total score per laboratory for one project, then the mean and standard deviation of
 * those totals, and from them Z-based thresholds and grades that are written back to each score.
 * CalcZ_Value keeps only the scores whose register belongs to the project, sums the sub-scores
 * that project uses and computes the statistics with MathNet. It saves each updated score through
 * QCService. The score objects passed in are modified in place.
 */
using MathNet.Numerics.Statistics;
using peltaRia.Data.Domain.Backstage;
using System;
using System.Collections.Generic;
using System.Linq;
using BatchService.Framework.Utility;
using peltaRia.Service.QC;

namespace peltaRia.Service
{
    public class ZService
    {
        public ZService(int projectId,QCService i_service)
        {
            _projectId = projectId;
            _service = i_service;
        }
        private int _projectId { get; set; }
        private QCService _service { get; set; }
        public double Z_1 { get; set; }
        public double Z_2 { get; set; }
        public double Z_3 { get; set; }
        public double Z_4 { get; set; }
        public double StandardDeviation { get; set; }
        public double Mean { get; set; }
        public double AllScore { get; set; }
        public double SatisfiedScore { get; set; }

        public void CalcZ_Value(List<QCDistributionRegisterInfo> regInfos, List<Resultspercentage> scores)
        {
            // Collects the register ids for this project; a score is used only if its
            // QcDistributionRegisterId is among them.
            var labs = regInfos.Where(p => p.ProjectId == this._projectId).ToList().Select(p => p.Id).ToList();
            var s = scores.Where(p => labs.Contains(p.QcDistributionRegisterId)).ToList();
            AllScore = 0;
            s.ForEach(score => 
            {
                // Projects 1 to 4 sum different sets of sub-scores; for any other project id,
                // SumScore keeps whatever value it already had.
                switch(_projectId)
                {
                    case 1:
                        score.SumScore = score.ABO_Score + score.RH_Score + score.KangtiFilter_Score + score.KangtiIdentity_Score + score.JiaoChaPeiXing_Score;
                        break;
                    case 2:
                        score.SumScore = score.ABO_Score + score.RH_Score + score.KangtiFilter_Score + score.JiaoChaPeiXing_Score;
                        break;
                    case 3:
                        score.SumScore = score.ABO_Score + score.RH_Score;
                        break;
                    case 4:
                        score.SumScore = score.ABO_Score + score.RH_Score + score.KangtiFilter_Score;
                        break;
                }
            });
            var arr = s.Select(p => p.SumScore).ToArray();
            StandardDeviation = ArrayStatistics.StandardDeviation(arr);
            Mean = ArrayStatistics.Mean(arr);
            LogHelper.Debug($"当前ProjectId:{this._projectId},标准差:{this.StandardDeviation},平均分:{Mean}");
            // The thresholds lie one, two and three standard deviations above the mean, and Z_4 is
            // not set here; for example, mean 80 and deviation 5 give Z_1 85, Z_2 90 and Z_3 95.
            Z_1 = this.StandardDeviation + this.Mean;
            Z_2 = 2 * this.StandardDeviation + this.Mean;
            Z_3 = 3 * this.StandardDeviation + this.Mean;
            LogHelper.Debug($"当前Z=1:{this.Z_1},Z=2:{Z_2},Z=3:{Z_3}");
            s.ForEach(score => 
            {
                // Scores at or below the mean get 0; above it, the value is the distance from the
                // mean in standard deviations, so 90 with mean 80 and deviation 5 gives 2.
                if (score.SumScore - this.Mean <= 0)
                    score.ZValueScore = 0;
                else
                    score.ZValueScore = (Math.Abs(score.SumScore - this.Mean) / this.StandardDeviation);
                // The grade is 0 up to and including Z_2, 2 from Z_3 upward and 1 in between; with
                // Z_2 90 and Z_3 95, a total of 90 gives 0, 92 gives 1 and 95 gives 2.
                if (score.SumScore <= this.Z_2)
                    score.SatisfiedScore = 0;
                else if (score.SumScore >= this.Z_3)
                    score.SatisfiedScore = 2;
                else
                    score.SatisfiedScore = 1;
                this._service.UpdateResultspercentage(score);
            });
        }
    }
}
