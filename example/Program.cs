/*
 * Order holds a Guid and a DateTime, while OrderDTO holds both as text, so the round trip only
 * works if the mapper converts each type in both directions.
 */
using System;
using Common.Mapper;
using Common.Support.Extensions;

// Maps a sample order to its DTO and back, then prints the DTO's card.
var mapper = new SimpleMapper<Order, OrderDTO>();
var order = new Order { Id = Guid.NewGuid(), Placed = new DateTime(2026, 12, 13, 9, 30, 0), Name = "Sample order" };

var dto = mapper.MapToDTO(order);
Console.WriteLine($"DTO:    Id={dto.Id} Placed={dto.Placed} Name={dto.Name}");

var domain = mapper.MapToDomain(dto);
Console.WriteLine($"Domain: Id={domain.Id} Placed={domain.Placed:yyyy-MM-dd HH:mm:ss} Name={domain.Name}");

Console.WriteLine(dto.ToHTMLCard("Order", HTMLLayout.BasicLayout1));

class Order
{
    public Guid Id { get; set; }
    public DateTime Placed { get; set; }
    public string Name { get; set; }
}

class OrderDTO
{
    /// <summary>
    /// Id and Placed are text here, so the first line prints the converted text forms and the
    /// second line formats the read-back DateTime.
    /// </summary>
    public string Id { get; set; }
    public string Placed { get; set; }
    public string Name { get; set; }
}
