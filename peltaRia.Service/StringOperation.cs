/*
 * Fills a text template by replacing bracketed tokens with values from a QC distribution
 * registration and from a user's request info, and returns the filled text. Registration tokens
 * are replaced first. The distribution behind the registration is found by matching its
 * QCDistributionId against the list from the resolved QCService. User tokens are replaced after
 * that, which means a token appearing inside a registration value is also substituted. The small
 * wrappers split, Intercept, Contains and Replace forward to the matching System.String members,
 * and StringContents uses the last two.
 */
using PalGain.Core;
using peltaRia.Data.Domain.Account;
using peltaRia.Data.Domain.Backstage;
using peltaRia.Service.QC;
using System.Linq;

namespace peltaRia.Service
{
    public class StringOperation
    {
        /// <summary>
        /// 截取字符串
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public char[] split(string s)
        {
            // This returns the individual characters. It takes no delimiter and does no splitting.
            return s.ToCharArray();
        }

        /// <summary>
        /// 截取函数
        /// </summary>
        /// <param name="s"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        public string Intercept(string s, int x)
        {
            // Returns the text from index x to the end. For example, "abcdef" with x = 2 gives
            // "cdef". An x equal to the length gives an empty string, and a negative x or one
            // beyond the length throws ArgumentOutOfRangeException.
            return s.Substring(x);
        }
        /// <summary>
        /// 包含
        /// </summary>
        /// <param name="s"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        public bool Contains(string s, string x)
        {
            return s.Contains(x);
        }
        /// <summary>
        /// 替换
        /// </summary>
        /// <param name="s"></param>
        /// <param name="x"></param>
        /// <param name="x2"></param>
        /// <returns></returns>
        public string Replace(string s, string x, string x2)
        {
            return s.Replace(x, x2);
        }
        /// <summary>
        /// 返回替换后的文本
        /// </summary>
        /// <param name="info"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        public string StringContents(UserRequestInfo info, QCDistributionRegisterInfo regInfo, string s)
        {
            // A null regInfo skips every registration token, so those tokens stay in the text
            // unchanged.
            if (regInfo != null)
            {
                // FirstOrDefault yields null when no distribution has the registration's id. The
                // ?. accesses below then pass null to Replace, which removes the token.
                var QcDistribution = PalGainEngine.Instance.Resolve<QCService>().GetQcDistributions().Where(p => p.Id == regInfo.QCDistributionId).FirstOrDefault();
                // Unlike the user block, these replacements run without a Contains check first.
                // The result is the same, because Replace leaves text without the token unchanged.
                s = s.Replace("[挂号信]", regInfo.LetterNo);
                s = s.Replace("[质评号]", QcDistribution?.DistNo);
                s = s.Replace("[质评类别]", regInfo.ProjectId.ToString());
                s = s.Replace("[快递单号]", regInfo.EMSNo);
                // A matched distribution with no IssuedDate still prints a date. GetValueOrDefault
                // gives DateTime.MinValue, so the token becomes "0001-01-01". The same happens for
                // CloseDate on the next line.
                s = s.Replace("[质评开始日期]", QcDistribution?.IssuedDate.GetValueOrDefault().ToString("yyyy-MM-dd"));
                s = s.Replace("[质评结束日期]", QcDistribution?.CloseDate.GetValueOrDefault().ToString("yyyy-MM-dd"));
            }
            // Each user token is replaced only if present. A null property removes its token,
            // because string.Replace treats a null replacement as empty.
            if (info != null)
            {
                if (Contains(s, "[实验室编码]"))
                {
                    s = Replace(s, "[实验室编码]", info.LabCode);
                }

                if (Contains(s, "[实验室登录名]"))
                {
                    s = Replace(s, "[实验室登录名]", info.LabLoginName);
                }

                if (Contains(s, "[实验室密码]"))
                {
                    s = Replace(s, "[实验室密码]", info.LabPassword);
                }

                if (Contains(s, "[单位名称]"))
                {
                    s = Replace(s, "[单位名称]", info.CompanyName);
                }
                if (Contains(s, "[实验室名称]"))
                {
                    s = Replace(s, "[实验室名称]", info.LabName);
                }
                if (Contains(s, "[地址]"))
                {
                    s = Replace(s, "[地址]", info.Address);
                }
                if (Contains(s, "[省市]"))
                {
                    s = Replace(s, "[省市]", info.Province);
                }

                if (Contains(s, "[邮政编码]"))
                {
                    s = Replace(s, "[邮政编码]", info.PostCode);
                }

                if (Contains(s, "[操作人名称]"))
                {
                    s = Replace(s, "[操作人名称]", info.OperatorName);
                }
                if (Contains(s, "[操作人固话]"))
                {
                    s = Replace(s, "[操作人固话]", info.OperatorPhone);
                }
                if (Contains(s, "[操作人传真]"))
                {
                    s = Replace(s, "[操作人传真]", info.OperatorFax);
                }
                if (Contains(s, "[操作人手机]"))
                {
                    s = Replace(s, "[操作人手机]", info.OperatorMobile);
                }
                if (Contains(s, "[操作人邮箱]"))
                {
                    s = Replace(s, "[操作人邮箱]", info.OperatorEmail);
                }

                if (Contains(s, "[负责人名称]"))
                {
                    s = Replace(s, "[负责人名称]", info.ManagerName);
                }

                if (Contains(s, "[负责人固话]"))
                {
                    s = Replace(s, "[负责人固话]", info.ManagerPhone);
                }

                if (Contains(s, "[负责人传真]"))
                {
                    s = Replace(s, "[负责人传真]", info.ManagerFax);
                }

                if (Contains(s, "[负责人手机]"))
                {
                    s = Replace(s, "[负责人手机]", info.ManagerMobile);
                }

                if (Contains(s, "[负责人邮箱]"))
                {
                    s = Replace(s, "[负责人邮箱]", info.ManagerEmail);
                }
                if (Contains(s, "[质项类别]"))
                {
                    // This writes the same ProjectId value as the registration's category token
                    // above.
                    s = Replace(s, "[质项类别]", info.ProjectId.ToString());
                }
                if (Contains(s, "[管理员名称]"))
                {
                    // This token always becomes the literal "admin" and is never taken from info.
                    s = Replace(s, "[管理员名称]", "admin");
                }
            }

            // A null s throws at the first Contains or Replace, unless both info and regInfo are
            // null, in which case s is returned as is.
            return s;
        }
    }
}
