/*
 * Provides account-related data access over seven injected repositories: users, roles, resources,
 * lab requests (UserRequestInfo), menus, queued emails and SMTP settings. Most methods either
 * expose a repository's Table as a query or load an entity by id, copy selected fields onto it and
 * call Update. Lab requests also get the next lab code and a merge that copies one request's
 * contact data onto another and then deletes the source. Queued emails move from state 0 to state
 * 1 once sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PalGain.Core;
using System.Data;
using peltaRia.Data.Domain.Account;
using peltaRia.Data.Domain.Backstage;
using Newtonsoft.Json;

namespace peltaRia.Service.Account
{
    /// <summary>
    /// Holds no state besides the repositories, so each call works directly against the repository
    /// passed to the constructor.
    /// </summary>
    public class AccountService
    {
        private IRespository<UserInfo> _users = null;
        private IRespository<RoleInfo> _roles = null;
        private IRespository<ResourceInfo> _resources = null;
        private IRespository<UserRequestInfo> _UserRequestInfo = null;
        private IRespository<Menus> _Menusinfo = null;
        private IRespository<EmileInfo> _EmileInfo = null;
        private IRespository<EmailSmtpInfo> _emailSmtpInfo = null;



        public AccountService(IRespository<UserInfo> i_users, IRespository<RoleInfo> i_roles, IRespository<ResourceInfo> i_resources,
            IRespository<UserRequestInfo> i_UserRequestInfo, IRespository<Menus> i_Menus, IRespository<EmileInfo> i_EmileInfo, IRespository<EmailSmtpInfo> i_emailSmtpInfo)
        {
            this._emailSmtpInfo = i_emailSmtpInfo;
            this._users = i_users;
            this._roles = i_roles;
            this._resources = i_resources;
            this._UserRequestInfo = i_UserRequestInfo;
            this._Menusinfo = i_Menus;
            this._EmileInfo = i_EmileInfo;

        }

        /// <summary>
        /// Scans every lab request regardless of State, so inactive records still count toward the
        /// maximum.
        /// </summary>
        public string GetCurrentMaxLabCode()
        {
            // ToList before Select pulls the rows into memory, so the lowercasing and Replace
            // calls run as plain string operations. Replace removes "lab" and "qc" anywhere in the
            // code, not only as a prefix.
            List<string> labNumbers = this.GetAllUserRequestInfoQueryable().Where(p => string.IsNullOrEmpty(p.LabCode) == false).ToList().Select(p=>p.LabCode.ToLower().Replace("Lab".ToLower(), "").Replace("QC".ToLower(), "")).ToList();
            int maxValue = 0;
            labNumbers.ForEach(x =>
             {
                 int number = 0;
                 // Codes left non-numeric after stripping, such as "abc", fail TryParse and leave
                 // number at 0, so the check below skips them.
                 int.TryParse(x, out number);
                 if (number > 0)
                 {
                     if (number > maxValue)
                     {
                         maxValue = number;
                     }
                 }
             }
            );
            // Example: codes "QC12", "Lab7" and "x" give 12, 7 and 0, so the result is "QC13".
            // With no usable codes the result is "QC1".
            return "QC" + (maxValue + 1);
        }
        /// <summary>
        /// Both oriLabId and targetLab.Id must match existing records; a missing original makes the
        /// first assignment below throw.
        /// </summary>
        public void ConfirmLabInfo(int oriLabId,UserRequestInfo targetLab)
        {
            UserRequestInfo oriLabEntity = PalGainEngine.Instance.Resolve<AccountService>().GetAllUserRequestInfoQueryable().FirstOrDefault(p=>p.Id==oriLabId);
            UserRequestInfo targetLabEntity = PalGainEngine.Instance.Resolve<AccountService>().GetAllUserRequestInfoQueryable().FirstOrDefault(p => p.Id == targetLab.Id);

            // Values come from the targetLab argument, not from the loaded targetLabEntity, so a
            // caller can pass edited data. Fields such as LabCode, LabPassword and State stay as
            // they were on the original.
            oriLabEntity.LabName = targetLab.LabName;
            oriLabEntity.CompanyName = targetLab.CompanyName;
            oriLabEntity.ManagerEmail = targetLab.ManagerEmail;
            oriLabEntity.ManagerFax = targetLab.ManagerFax;
            oriLabEntity.ManagerMobile = targetLab.ManagerMobile;
            oriLabEntity.ManagerName = targetLab.ManagerName;
            oriLabEntity.ManagerPhone = targetLab.ManagerPhone;
            oriLabEntity.OperatorEmail = targetLab.OperatorEmail;
            oriLabEntity.OperatorFax = targetLab.OperatorFax;
            oriLabEntity.OperatorMobile = targetLab.OperatorMobile;
            oriLabEntity.OperatorName = targetLab.OperatorName;
            oriLabEntity.OperatorPhone = targetLab.OperatorPhone;
            oriLabEntity.Address = targetLab.Address;
            oriLabEntity.PostCode = targetLab.PostCode;
            oriLabEntity.Province = targetLab.Province;
            oriLabEntity.City = targetLab.City;
            oriLabEntity.District = targetLab.District;



            // The original is saved before the target record is deleted.
            this._UserRequestInfo.Update(oriLabEntity);
            this._UserRequestInfo.Delete(targetLabEntity);


        }
        public void InsertEmileInfo(EmileInfo info)
        {
            this._EmileInfo.Insert(info);
        }

        /// <summary>
        /// Queued emails are those with EmileState 0 and a non-empty EmileName.
        /// </summary>
        public IQueryable<EmileInfo> GetUnSentEmails()
        {
            return this._EmileInfo.Table.Where(p => p.EmileState == 0 && string.IsNullOrEmpty(p.EmileName) == false);
        }

        public void SetSentStatusToEmailSentBox(EmileInfo entity)
        {
            // State 1 marks the email as sent, which removes it from GetUnSentEmails; the send
            // time uses local server time.
            entity.EmileState = 1;
            entity.SendOutDatetime = DateTime.Now;
            this._EmileInfo.Update(entity);
        }

        /// <summary>
        /// Stores whatever the caller already set on the entity and leaves EmileState unchanged, so
        /// the email stays queued.
        /// </summary>
        public void SetErrorMessageToEmailSentBox(EmileInfo entity)
        {
            this._EmileInfo.Update(entity);
        }

        public IQueryable<UserInfo> GetUsers()
        {
            return this._users.Table;
        }
        public IQueryable<EmailSmtpInfo> GetEmailSmtpInfos()
        {
            return this._emailSmtpInfo.Table;
        }
        public EmailSmtpInfo GetDefaultSmtpInfo()
        {
            // Returns the first row flagged IsDefault, or null when none is flagged.
            return this._emailSmtpInfo.Table.FirstOrDefault(p=>p.IsDefault==true);
        }
        public UserInfo Users(int id)
        {
            return this._users.GetById(id);
        }

        /// <summary>
        /// Copies only Password onto the stored user; an unknown id does nothing.
        /// </summary>
        public void UpdateUser(UserInfo info)
        {
            UserInfo oridinfo = _users.GetById(info.Id);
            if (oridinfo != null) {
                oridinfo.Password = info.Password;
                _users.Update(oridinfo);
            }
           
        }
        public IQueryable<RoleInfo> GetRoleInfo()
        {
            return this._roles.Table;
        }

        public IQueryable<ResourceInfo> GetResourceInfo()
        {
            return this._resources.Table;
        }
        public List<UserRequestInfo> GetUserRequestInfo()
        {
            return this._UserRequestInfo.Table.ToList();
        }

        /// <summary>
        /// Returns only requests with State 1, unlike GetAllUserRequestInfoQueryable.
        /// </summary>
        public IQueryable<UserRequestInfo> GetUserRequestInfoQueryable()
        {
            return this._UserRequestInfo.Table.Where(p=>p.State==1);
        }
        public IQueryable<UserRequestInfo> GetAllUserRequestInfoQueryable()
        {
            return this._UserRequestInfo.Table;
        }
        public UserRequestInfo UserRequestInfo(int Id)
        {
            return this._UserRequestInfo.GetById(Id);
        }

        public void UpdateUserRequestInfo(UserRequestInfo info)
        {
            UserRequestInfo info2 = this._UserRequestInfo.GetById(info.Id);
            if (info2 != null)
            {
                info2.Remarks = info.Remarks;
                info2.LabCode = info.LabCode;
                info2.LabLoginName = info.LabLoginName;
                info2.LabName = info.LabName;
                // A null or empty LabPassword keeps the stored password, so forms can leave it
                // blank.
                if (string.IsNullOrEmpty(info.LabPassword) == false) {
                    info2.LabPassword = info.LabPassword;
                }
               
                info2.ManagerEmail = info.ManagerEmail;
                info2.ManagerFax = info.ManagerFax;
                info2.ManagerMobile = info.ManagerMobile;
                info2.ManagerName = info.ManagerName;
                info2.ManagerPhone = info.ManagerPhone;
                info2.OperatorEmail = info.OperatorEmail;
                info2.OperatorFax = info.OperatorFax;
                info2.OperatorMobile = info.OperatorMobile;
                info2.OperatorName = info.OperatorName;
                info2.OperatorPhone = info.OperatorPhone;
                info2.PostCode = info.PostCode;
                info2.ProjectId = info.ProjectId;
                info2.Province = info.Province;
                info2.State = info.State;
                info2.UpdateTime = info.UpdateTime;
                info2.Address = info.Address;
                info2.City = info.City;
                info2.CompanyName = info.CompanyName;
                info2.District = info.District;
                info2.taxNo = info.taxNo;
                this._UserRequestInfo.Update(info2);
            }
        }

        /// <summary>
        /// Does nothing when no request has the id.
        /// </summary>
        public void DeleteUserRequestInfo(int Id)
        {
            UserRequestInfo info = this._UserRequestInfo.Table.FirstOrDefault(p => p.Id == Id);
            if (info != null)
            {
                 this._UserRequestInfo.Delete(info);

            }
        }



        public List<Menus> GetMenus()
        {
            return this._Menusinfo.Table.ToList();
        }

        public Menus GetMenu(int id)
        {
            return this._Menusinfo.GetById(id);
        }
        public void InsertMenu(Menus info)
        {
            this._Menusinfo.Insert(info);
        }
        public void DeleteMenu(Menus info)
        {
            this._Menusinfo.Delete(info);
        }
        /// <summary>
        /// Assumes the id exists; GetById is not checked for null before the fields are copied.
        /// </summary>
        public void UpdateMenu(Menus info)
        {
            Menus info2 = this._Menusinfo.GetById(info.Id);
            info2.Name = info.Name;
            info2.ParnetId = info.ParnetId;
            info2.Url = info.Url;
            info2.Category = info.Category;
            info2.Contents = info.Contents;
            info2.Title = info.Title;
            this._Menusinfo.Update(info2);
        }
        public void InsertResourceInfo(peltaRia.Data.Domain.Account.ResourceInfo info)
        {
            this._resources.Insert(info);
        }
        public void InsertUserRequestInfo(peltaRia.Data.Domain.Account.UserRequestInfo info)
        {
            this._UserRequestInfo.Insert(info);
        }
    }
}
