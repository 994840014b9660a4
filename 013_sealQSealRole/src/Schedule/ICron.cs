/*
 * Scheduler contract: Start begins running jobs, and AddJob registers a command DTO type to run
 * either every given number of seconds or by a timetable string.
 */
using BELLAREN.Infrastructure.Commands;

namespace seal.QSealRole.Schedule;


/// <summary>
/// The TDto constraint, a class with a parameterless constructor, allows a new command instance to
/// be created for each run. Only the contract is defined here.
/// </summary>
internal interface ICron
{
    /// <summary>
    /// Uruchomienie akcji jobów
    /// </summary>
    //----------------------------------------------------------------------
    void Start();
    //----------------------------------------------------------------------



    /// <summary>
    /// Dodawanie Jobu dla Schdulera
    /// </summary>
    /// <param name="seconds"></param>
    //----------------------------------------------------------------------
    void AddJob<TDto>(int seconds) where TDto : class, ICommandDto, new();
    //----------------------------------------------------------------------



    //----------------------------------------------------------------------
    void AddJob<TDto>(string cornTimeTable) where TDto : class, ICommandDto, new();
    //----------------------------------------------------------------------
}
