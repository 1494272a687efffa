/*
 * Copies lab request data between the UserRequestInfo entity and a flat model, field by field in
 * both directions. FromEntity accepts null and ToEntity does not, and ShowPageViewModel relies on
 * the null case when a lookup finds no lab. IsSelected exists only on the model: neither mapping
 * copies it, so it holds view state and is lost on conversion.
 */
using peltaRia.Data.Domain.Account;
using peltaRia.Service.Account;
using BatchService.Framework.Utility;
using PalGain.Core;
using System;

namespace peltaRia.Models.Backstage
{
    /// <summary>
    /// Adding a property means adding it to both initializers below, or it is dropped silently in
    /// one direction.
    /// </summary>
    public class UserRequestInfoModel
    {
        public int Id { get; set; }
        /// <summary>
        /// IsSelected is part of neither mapping, so it is false after FromEntity.
        /// </summary>
        public bool IsSelected { get; set; }
        public string CompanyName { get; set; }
        public string LabName { get; set; }
        public string Address { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string District { get; set; }
        public string PostCode { get; set; }
        public string ManagerName { get; set; }
        public string ManagerPhone { get; set; }
        public string ManagerFax { get; set; }
        public string ManagerMobile { get; set; }
        public string ManagerEmail { get; set; }
        public string OperatorName { get; set; }
        public string OperatorPhone { get; set; }
        public string OperatorFax { get; set; }
        public string OperatorMobile { get; set; }
        public string OperatorEmail { get; set; }
        public int ProjectId { get; set; }
        /// <summary>
        /// RequestTime and UpdateTime are non-nullable DateTime, so an empty model holds
        /// DateTime.MinValue in both.
        /// </summary>
        public DateTime RequestTime { get; set; }
        public DateTime UpdateTime { get; set; }
        public int State { get; set; }
        public string LabCode { get; set; }
        public string LabLoginName { get; set; }
        /// <summary>
        /// LabPassword is copied as it stands in both directions, so any model made by FromEntity
        /// carries the stored value.
        /// </summary>
        public string LabPassword { get; set; }
        public string Remarks { get; set; }
        public string taxNo { get; set; }

        public static UserRequestInfoModel FromEntity(UserRequestInfo entity)
        {
            // A null entity yields a blank model rather than null: Id, ProjectId and State are 0,
            // strings are null and both times are DateTime.MinValue. Callers can read it without a
            // null check, and Id 0 is what they see for a missing lab.
            if (entity == null) return new UserRequestInfoModel();
            var model = new UserRequestInfoModel
            {
                Id=entity.Id,
                CompanyName=entity.CompanyName,
                LabName =entity.LabName,
                Address=entity.Address,
                Province=entity.Province,
                City=entity.City,
                District=entity.District,
                PostCode=entity.PostCode,
                ManagerName=entity.ManagerName,
                ManagerPhone=entity.ManagerPhone,
                ManagerFax=entity.ManagerFax,
                ManagerMobile=entity.ManagerMobile,
                ManagerEmail=entity.ManagerEmail,
                OperatorName=entity.OperatorName,
                OperatorPhone=entity.OperatorPhone,
                OperatorFax=entity.OperatorFax,
                OperatorMobile=entity.OperatorMobile,
                OperatorEmail=entity.OperatorEmail,
                ProjectId=entity.ProjectId,
                RequestTime=entity.RequestTime,
                UpdateTime=entity.UpdateTime,
                State=entity.State,
                LabCode=entity.LabCode,
                LabLoginName=entity.LabLoginName,
                LabPassword=entity.LabPassword,
                Remarks =entity.Remarks,
                taxNo=entity.taxNo
            };
            return model;
        }
        /// <summary>
        /// Converts the model back into an entity. Unlike FromEntity it does not check for null, so a
        /// null model throws NullReferenceException.
        /// </summary>
        public static UserRequestInfo ToEntity(UserRequestInfoModel model)
        {
            // Builds a new UserRequestInfo on each call with the model's Id; apart from
            // IsSelected, every field goes back, so a FromEntity then ToEntity round trip keeps
            // all entity data.
            UserRequestInfo info = new UserRequestInfo
            {
                Id = model.Id,
                CompanyName = model.CompanyName,
                LabName = model.LabName,
                Address = model.Address,
                Province = model.Province,
                City = model.City,
                District = model.District,
                PostCode = model.PostCode,
                ManagerName = model.ManagerName,
                ManagerPhone = model.ManagerPhone,
                ManagerFax = model.ManagerFax,
                ManagerMobile = model.ManagerMobile,
                ManagerEmail = model.ManagerEmail,
                OperatorName = model.OperatorName,
                OperatorPhone = model.OperatorPhone,
                OperatorFax = model.OperatorFax,
                OperatorMobile = model.OperatorMobile,
                OperatorEmail = model.OperatorEmail,
                ProjectId = model.ProjectId,
                RequestTime = model.RequestTime,
                UpdateTime = model.UpdateTime,
                State = model.State,
                LabCode = model.LabCode,
                LabLoginName = model.LabLoginName,
                LabPassword = model.LabPassword,
                Remarks = model.Remarks,
                taxNo = model.taxNo
            };
            return info;
        }

    }

}
