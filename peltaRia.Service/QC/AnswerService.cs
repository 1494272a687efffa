/*
 * Declares the QC answer service class, which has no members.
 */
using peltaRia.Data.Domain.Backstage;

namespace peltaRia.Service.QC
{
    public class AnswerService
    {
    }
}
